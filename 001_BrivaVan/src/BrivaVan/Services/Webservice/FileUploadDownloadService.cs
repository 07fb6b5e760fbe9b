using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PCLStorage;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Services.Webservice
{
    /// <summary>
    /// Photos, form schemas and form submissions to and from blob storage. The back end hands out
    /// shared access URLs of a container (…/container?…&amp;se=…&amp;sig=…); a file is the container
    /// URL with its name added to the path. Blob calls go through their own HttpClient, as the URL
    /// carries its own authorisation.
    /// </summary>
    public class FileUploadDownloadService : IFileUploadDownloadService
    {
        private static readonly HttpClient BlobClient = new HttpClient();

        private readonly IRestService _restService;
        private readonly IJsonManager _jsonManager;
        private readonly ICredentials _credentials;
        private readonly ILoggingService _loggingService;

        public FileUploadDownloadService(IRestService restService, IJsonManager jsonManager, ICredentials credentials, ILoggingService loggingService)
        {
            _restService = restService;
            _jsonManager = jsonManager;
            _credentials = credentials;
            _loggingService = loggingService;
        }

        /// <summary>
        /// Stores the bytes, or the text when textPayload is given (a form submission's JSON), as
        /// the file filename of the container. A refused or failed upload throws.
        /// </summary>
        public async Task<OperationDetail> UploadFileToAzureBlobStorageAsync(byte[] bytes, string url, string filename, string textPayload = null)
        {
            HttpContent content = textPayload == null ? new ByteArrayContent(bytes) : new StringContent(textPayload, Encoding.UTF8, "application/json");
            using (var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Put, BlobUrl(url, filename)) { Content = content })
            {
                request.Headers.Add("x-ms-blob-type", "BlockBlob");
                using (var response = await BlobClient.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            return new OperationDetail((int)ErrorCodes.NoError);
        }

        /// <summary>
        /// Sends the saved photos of incidents (Incident) or of tour and audit locations (others)
        /// with an upload URL asked of the back end, deleting each once it is stored. Photos still
        /// named "temp_" belong to unsaved records and stay.
        /// </summary>
        public async Task<OperationDetail> UploadPhotosFromDirectory(ServiceType serviceType)
        {
            var isIncident = serviceType == ServiceType.Incident;
            try
            {
                var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(
                    isIncident ? Constants.INCIDENT_PHOTOS_DIRECTORY : Constants.TOUR_LOCATION_PHOTOS_DIRECTORY, CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
                var photos = (await folder.GetFilesAsync().ConfigureAwait(false)).Where(file => !file.Name.StartsWith(Constants.TEMP_FILENAME_PREFIX_)).ToList();
                if (photos.Count == 0)
                {
                    return new OperationDetail((int)ErrorCodes.NoError);
                }

                var tokenPath = (isIncident ? Constants.IncidentTokenPath : Constants.TourTokenPath) + _credentials.ObnedorCode;
                var tokenResult = await _restService.SendRequestToBackEnd(null, tokenPath, HttpMethod.Get).ConfigureAwait(false);
                if (tokenResult.OperationDetail.IsError)
                {
                    return tokenResult.OperationDetail;
                }
                var photoToken = ((TokenResponseData)tokenResult.ResponseObject).PhotoToken;

                foreach (var photo in photos)
                {
                    byte[] bytes;
                    using (var stream = await photo.OpenAsync(PCLStorage.FileAccess.Read).ConfigureAwait(false))
                    using (var memory = new MemoryStream())
                    {
                        await stream.CopyToAsync(memory).ConfigureAwait(false);
                        bytes = memory.ToArray();
                    }
                    await UploadFileToAzureBlobStorageAsync(bytes, photoToken, photo.Name).ConfigureAwait(false);
                    await photo.DeleteAsync().ConfigureAwait(false);
                }
                return new OperationDetail((int)ErrorCodes.NoError);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                _loggingService.Warn($"UploadPhotosFromDirectory({serviceType}): {ex.Message}");
                return new OperationDetail((int)ErrorCodes.GenericWebServiceError, ex);
            }
        }

        /// <summary>
        /// Incident photos, then tour photos; the first failure is returned.
        /// </summary>
        public async Task<OperationDetail> UploadPhotosFromDirectories()
        {
            var incidentDetail = await UploadPhotosFromDirectory(ServiceType.Incident).ConfigureAwait(false);
            var tourDetail = await UploadPhotosFromDirectory(ServiceType.Tour).ConfigureAwait(false);
            return incidentDetail.IsError ? incidentDetail : tourDetail;
        }

        /// <summary>
        /// FormsResponseData: a read URL of the forms container and, per published form, its
        /// schema file.
        /// </summary>
        public Task<OperationResult> GetFormLocationPathsFromServerForRead(IList<Guid> publishedIds)
        {
            return SendFormsRequest("/read", publishedIds, null);
        }

        /// <summary>
        /// FormsResponseData: a write URL of the submissions container and, per submission, its
        /// folder.
        /// </summary>
        public Task<OperationResult> GetFormLocationPathsFromServerForWrite(Guid[] SubmissionIds, Guid publishedId)
        {
            return SendFormsRequest("/write", new[] { publishedId }, SubmissionIds);
        }

        public Task<(OperationDetail, string)> DownloadFileFromAzureBlobStorageAsync(string formToken, string fileName)
        {
            return DownloadAsync(formToken, fileName, content => content.ReadAsStringAsync());
        }

        public Task<(OperationDetail, byte[])> DownloadPhotoFromAzureBlobStorageAsync(string formToken, string fileName)
        {
            return DownloadAsync(formToken, fileName, content => content.ReadAsByteArrayAsync());
        }

        /// <summary>
        /// Stored as submission.json in the submission's folder.
        /// </summary>
        public Task<OperationDetail> UploadFormSubmission(Guid submissionId, Guid publishedId, string jsonSubmission)
        {
            return UploadToSubmissionFolder(submissionId, publishedId, "submission.json", null, jsonSubmission);
        }

        /// <summary>
        /// Tells the back end the submission's files are all stored (FormsResponseData).
        /// </summary>
        public Task<OperationResult> NotifyGatewayOfSubmissionSuccess(Guid publishedId, Guid submissionId)
        {
            return SendFormsRequest("/submitted", new[] { publishedId }, new[] { submissionId });
        }

        /// <summary>
        /// Stored as {sectionId}-{questionId}.jpg in the submission's folder, the name the answer gives the photo.
        /// </summary>
        public Task<OperationDetail> UploadFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int questionId, byte[] photoImage)
        {
            return UploadToSubmissionFolder(submissionId, publishedId, $"{sectionId}-{questionId}.jpg", photoImage, null);
        }

        private Task<OperationResult> SendFormsRequest(string action, IEnumerable<Guid> publishedIds, IEnumerable<Guid> submissionIds)
        {
            var request = new PublishedFormsRequestData
            {
                ClockinId = _credentials.ObnedorCode,
                PublishedGuids = string.Join(",", publishedIds),
                SumbissionGuids = submissionIds == null ? null : string.Join(",", submissionIds)
            };
            return _restService.SendRequestToBackEnd(_jsonManager.SerializeToJson(request), Constants.GetFormPath + action, HttpMethod.Post);
        }

        private async Task<OperationDetail> UploadToSubmissionFolder(Guid submissionId, Guid publishedId, string filename, byte[] bytes, string text)
        {
            try
            {
                var result = await GetFormLocationPathsFromServerForWrite(new[] { submissionId }, publishedId).ConfigureAwait(false);
                if (result.OperationDetail.IsError)
                {
                    return result.OperationDetail;
                }
                var locations = (FormsResponseData)result.ResponseObject;
                var folder = locations.FileLocations.First(location => location.Key == submissionId).Value;
                return await UploadFileToAzureBlobStorageAsync(bytes, locations.FormToken, $"{folder}/{filename}", text).ConfigureAwait(false);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                _loggingService.Warn($"Upload of {filename} of submission {submissionId}: {ex.Message}");
                return new OperationDetail((int)ErrorCodes.GenericWebServiceError, ex);
            }
        }

        private async Task<(OperationDetail, T)> DownloadAsync<T>(string token, string fileName, Func<HttpContent, Task<T>> read)
        {
            try
            {
                using (var response = await BlobClient.GetAsync(BlobUrl(token, fileName)).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return (new OperationDetail((int)response.StatusCode, response.ReasonPhrase, ErrorSource.Http, fileName), default(T));
                    }
                    return (new OperationDetail((int)ErrorCodes.NoError), await read(response.Content).ConfigureAwait(false));
                }
            }
            catch (HttpRequestException ex)
            {
                _loggingService.Warn($"Download of {fileName}: {ex.Message}");
                return (new OperationDetail((int)ErrorCodes.GenericWebServiceError, ex), default(T));
            }
        }

        /// <summary>
        /// The file's URL: its name, a segment at a time, after the container's path, then the
        /// container URL's query.
        /// </summary>
        private static string BlobUrl(string containerUrl, string fileName)
        {
            var queryStart = containerUrl.IndexOf('?');
            var container = queryStart < 0 ? containerUrl : containerUrl.Substring(0, queryStart);
            var query = queryStart < 0 ? string.Empty : containerUrl.Substring(queryStart);
            return $"{container.TrimEnd('/')}/{string.Join("/", fileName.Split('/').Select(Uri.EscapeDataString))}{query}";
        }
    }
}
