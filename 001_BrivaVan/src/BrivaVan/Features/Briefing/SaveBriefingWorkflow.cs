/*
 * Records that a briefing was confirmed for a duty, and fetches a duty's data from the daily
 * occurrence book endpoint. ConfirmBriefing builds a ServiceDelivery_Briefing from the GPS fix,
 * the duty id and a server-adjusted UTC time. It then inserts that record through the data service
 * and turns any exception into an error detail instead of throwing. RetrieveDOB is independent of
 * that path: it issues a GET built from the stored credentials and the duty id, and returns the
 * back end's result as is.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Services.Webservice;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.Features.Briefing
{
    public class SaveBriefingWorkflow : ISaveBriefingWorkflow
    {
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IRestService _restService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ICredentials _credentials;

        /// <summary>
        /// The container uses this constructor, which takes the data service from the Xamarin.Forms
        /// DependencyService rather than from the container; the other constructor lets callers
        /// pass every dependency in.
        /// </summary>
        [InjectionConstructor]
        public SaveBriefingWorkflow(ILoggingService loggingService, IRestService restService, IApplicationProperties applicationProperties, ICredentials credentials)
        {
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _restService = restService;
            _applicationProperties = applicationProperties;
            _credentials = credentials;
        }

        public SaveBriefingWorkflow(IDataService dataService, ILoggingService loggingService, IRestService restService, IApplicationProperties applicationProperties, ICredentials credentials)
        {
            _dataService = dataService;
            _loggingService = loggingService;
            _restService = restService;
            _applicationProperties = applicationProperties;
            _credentials = credentials;
        }

        /// <summary>
        /// Saving happens only locally here. The result is the default detail on success, or error
        /// code 999 carrying the exception when the insert fails.
        /// </summary>
        public OperationDetail ConfirmBriefing(GPSData gpsData, int dutyId)
        {
            var briefingLog = CreateBriefingRecord(gpsData, dutyId);
            var operationResult = SaveBriefingRecord(briefingLog);
            return operationResult;
        }

        public async Task<OperationResult> RetrieveDOB(int dutyId)
        {
            var clockinId = _credentials.ObnedorCode;
            var languageCode = (string)_applicationProperties.GetValueForKey("DefaultLanguageCode");

            // With clockinId "A1" and dutyId 7 the query becomes "?clockinId=A1&dutyId=7";
            // string.Format does not URL-encode the values.
            var webserviceUrl = "employeeapp/1.0/servicedelivery/dailyoccurrencebook" + string.Format("?clockinId={0}&dutyId={1}", clockinId, dutyId);

            // The GET is sent with an empty body.
            var result = await _restService.SendRequestToBackEnd("", webserviceUrl, HttpMethod.Get);

            return result;
        }

        private OperationDetail SaveBriefingRecord(ServiceDelivery_Briefing briefingLog)
        {
            try
            {
                _dataService.Insert(briefingLog, false);
            }
            catch (Exception ex)
            {
                _loggingService.Warn("Exception SaveBriefingRecord : " + ex.Message);
                _loggingService.Debug("Exception SaveBriefingRecord : " + ex.StackTrace);
                return new OperationDetail(999, ex);
            }

            return new OperationDetail();
        }

        private ServiceDelivery_Briefing CreateBriefingRecord(GPSData gPSData, int dutyId)
        {
            // The stored value must be a boxed double, since unboxing another numeric type such as
            // an int throws InvalidCastException.
            var dateTimeAdjustment = (double)_applicationProperties.GetValueForKey("DateTimeDiffSecs");

            // Shifts the device clock by the stored difference, so an adjustment of -30 stamps the
            // record 30 seconds before the current UTC time.
            var syncTime = DateTime.UtcNow.AddSeconds(dateTimeAdjustment);
            var dbRec = new ServiceDelivery_Briefing
            {
                GPSLatitude = (decimal)gPSData.Lat,
                DutyId = dutyId,
                GPSLongitude = (decimal)gPSData.Lng,
                LastUpdated = syncTime
            };

            dbRec.Id = dbRec.Id;
            return dbRec;
        }
    }
}
