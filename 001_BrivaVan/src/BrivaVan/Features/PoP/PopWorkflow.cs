/*
 * Uploads proof-of-presence photos to blob storage and then posts a record of those uploads to the
 * back end. SubmitPhotosWorkflow first calls UploadImagesToAzure. That method uploads the selfie,
 * the ID photo, both or neither, depending on flags in the punch response. Each upload goes
 * through UploadPopImage and UploadImage, which read the file into bytes and send it to the SAS
 * address. An upload that throws still yields an entry, marked by its status code. The resulting
 * array is wrapped with the device id, duty call id and pin and sent as JSON.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Services.Webservice;
using System.IO;
using BrivaVan.Settings;
namespace BrivaVan.Features.PoP
{
    public class PopWorkflow : IPopWorkflow
    {
        private readonly IFileConverter _fileConverter;
        private readonly IRestService _restService;
        private readonly IJsonManager _jsonManager;
        private readonly IFileUploadDownloadService _fileUploadService;
        private readonly ILoggingService _loggingService;
        public PopWorkflow(IFileConverter fileConverter, IRestService restService, IJsonManager jsonManager, IFileUploadDownloadService fileUploadService, ILoggingService loggingService)
        {
            _fileConverter = fileConverter;
            _restService = restService;
            _jsonManager = jsonManager;
            _fileUploadService = fileUploadService;
            _loggingService = loggingService;
        }

        /// <summary>
        /// Uploads complete before the request is built, so the payload describes the outcome of
        /// every attempt. If neither flag is set, ProofOfPresence is an empty array.
        /// </summary>
        public async Task<OperationResult> SubmitPhotosWorkflow(string pin, PunchResponseData responseData, string deviceId, string selfiePath, string idPhotoPath, string sasToken)
        {

            var popRequest = await UploadImagesToAzure(responseData, selfiePath, idPhotoPath, sasToken).ConfigureAwait(false);

            //Build the slightly different PoP request entity (EmployeePhotoData) so that we have at least one image
            var popData = new EmployeePhotoData
            {
                ClockInDeviceId = deviceId,
                DutyCallId = responseData.DutyCallId,
                Pin = pin,
                ProofOfPresence = popRequest
            };
            
            // The back end's result is returned unchanged. A failed photo upload does not stop
            // this request, because UploadImage catches upload errors.
            return await _restService.SendRequestToBackEnd(_jsonManager.SerializeToJson(popData), "/clockin/1.0/proofofpresence", HttpMethod.Post).ConfigureAwait(false);
        }


        public async Task<ProofOfPresenceUploadedData[]> UploadImagesToAzure(PunchResponseData responseData, string selfieSourcePath, string idSourcePath, string sasToken)
        {
            var proofOfPresenceCollection = new List<ProofOfPresenceUploadedData>();   //Prepare a collection of Photo upload attempts

            // The selfie is handled before the ID photo, so when both flags are set the selfie
            // entry sits at index 0 of the returned array.
            if (responseData.hasEmployeePhotoBookOn)  //If the server says to, upload the selfie
                proofOfPresenceCollection.Add(await UploadPopImage(selfieSourcePath, sasToken, TypeOfProof.EmployeePhoto).ConfigureAwait(false));

            if (responseData.hasIdCardPhotoBookOn)  //If the server says to, upload the id photo
                proofOfPresenceCollection.Add(await UploadPopImage(idSourcePath, sasToken, TypeOfProof.IdCardPhoto).ConfigureAwait(false));

            return proofOfPresenceCollection.ToArray(); //Return the array of upload attempts for subsequent inclusion in the PoP payload
        }

        /// <summary>
        /// The blob name is the source file name without its directory; for example,
        /// "/photos/selfie.jpg" is uploaded as "selfie.jpg". The proof type is stored as its int
        /// value and defaults to EmployeePhoto.
        /// </summary>
        public async Task<ProofOfPresenceUploadedData> UploadPopImage(string sourcePath, string sasToken, TypeOfProof PopType = TypeOfProof.EmployeePhoto)
        {
            var filename = Path.GetFileName(sourcePath);
            var proofOfPresenceRequestData = new ProofOfPresenceRequestData
            {
                FileName = filename,
                SasUri = sasToken,
                TypeOfProof = (int)PopType
            };
           
            return await UploadImage(sourcePath, proofOfPresenceRequestData, filename).ConfigureAwait(false);
        }
        private async Task<ProofOfPresenceUploadedData> UploadImage(string filePath, ProofOfPresenceRequestData proofOfPresenceRequestData, string filename)
        {
            var popStatus = ProofPresenceStatus.Expected;
            // The file is read outside the try block. An error while reading it therefore reaches
            // the caller and ends the whole workflow, while an error during the upload is caught
            // below.
            var fileBytes = await _fileConverter.FileToByteArrayAsync(filePath).ConfigureAwait(false);
         
            try
            {
                //upload the file to well-known sas uri           
                await _fileUploadService.UploadFileToAzureBlobStorageAsync(fileBytes, proofOfPresenceRequestData.SasUri, filename, null).ConfigureAwait(false);
                // Reached only when the upload call returns without throwing.
                popStatus = ProofPresenceStatus.Success;
            }
            catch (Exception e)
            {
                // The exception is logged, with its message at warn level and its stack trace at
                // debug level, and not rethrown. The Attempted status then records that this photo
                // was tried but not stored.
                _loggingService.Warn("Photo uploaded exception : " + e.Message);
                _loggingService.Debug("Photo uploaded exception : " + e.StackTrace);
                popStatus = ProofPresenceStatus.Attempted;
            }
            
            //Return the attempt to upload, to be compiled in the PoP Collection
            return new ProofOfPresenceUploadedData
            {
                FileName = proofOfPresenceRequestData.FileName,
                TypeOfProof = proofOfPresenceRequestData.TypeOfProof,
                StatusCode = (int)popStatus,
                StatusMessage = "success"
            };
        }
    }
}
