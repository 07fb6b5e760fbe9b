/*
 * Declares transfers between the device and blob storage for plain files, form submissions and
 * form photos. It also declares fetching form location paths from the server, one call for reading
 * by published ids and one for writing by submission ids, and a gateway notice after a successful
 * submission. Results come back as OperationDetail or OperationResult, and both downloads pair a
 * status with their payload.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IFileUploadDownloadService
    {
        Task<OperationDetail> UploadFileToAzureBlobStorageAsync(byte[] bytes, string url, string filename, string textPayload = null);

        Task<OperationDetail> UploadPhotosFromDirectory(ServiceType serviceType);

        Task<OperationDetail> UploadPhotosFromDirectories();

        Task<OperationResult> GetFormLocationPathsFromServerForRead(System.Collections.Generic.IList<Guid> publishedIds);

        Task<OperationResult> GetFormLocationPathsFromServerForWrite(Guid[] SubmissionIds, Guid publishedId);

        /// <summary>
        /// This returns the downloaded content as a string, while the photo download below returns
        /// a byte array.
        /// </summary>
        Task<(OperationDetail, string)> DownloadFileFromAzureBlobStorageAsync(
            string formToken,
            string fileName);

        Task<OperationDetail> UploadFormSubmission(Guid submissionId, Guid publishedId, string jsonSubmission);

        Task<OperationResult> NotifyGatewayOfSubmissionSuccess(Guid publishedId, Guid submissionId);

        Task<(OperationDetail, byte[])> DownloadPhotoFromAzureBlobStorageAsync(
            string formToken,
            string fileName);

        Task<OperationDetail> UploadFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int questionId, byte[] photoImage);
    }
}
