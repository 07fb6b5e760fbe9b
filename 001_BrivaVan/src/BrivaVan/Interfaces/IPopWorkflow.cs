/*
 * Proof-of-presence contract: a photo submission workflow, a two-path upload returning an array,
 * and a single-image upload.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IPopWorkflow
    {
        Task<OperationResult> SubmitPhotosWorkflow(string pin, PunchResponseData responseData, string deviceId, string selfiePath, string idPhotoPath, string sasToken);
        Task<ProofOfPresenceUploadedData[]> UploadImagesToAzure(PunchResponseData responseData, string selfieSourcePath, string idSourcePath, string sasToken);
        /// <summary>
        /// PopType defaults to EmployeePhoto, so an ID card upload must pass
        /// TypeOfProof.IdCardPhoto explicitly.
        /// </summary>
        Task<ProofOfPresenceUploadedData> UploadPopImage(string sourcePath, string sasToken, TypeOfProof PopType = TypeOfProof.EmployeePhoto);
    }
}
