/*
 * Sends a check-call punch to the back end and, when it succeeds, writes the punch time into the
 * cached duty call list. PunchCheckCallAsync stamps the call with the current UTC time, asks the
 * request generator for check-call request data, serializes it and posts it through the shared
 * feature workflow. Only a non-error result leads to SaveRecentCheckTime. That method finds the
 * cached call with the same operationalTime in the configuration manager's punch response, copies
 * the new actualTime onto it, and persists the whole response as JSON under "PunchResponseData".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Features.Duty
{
    public class CheckCallPunchWorkflow : ICheckCallPunchWorkflow
    {
        private readonly IJsonManager _jsonManager;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IPunchRequestGenerator _punchRequestGenerator;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly ILoggingService _loggingService;
        private readonly IConfigurationManager _configurationManager;

        public CheckCallPunchWorkflow(IApplicationProperties applicationProperties, IPunchRequestGenerator punchRequestGenerator, IJsonManager jsonManager, IFeatureBaseWorkflow featureBaseWorkflow, ILoggingService loggingService, IConfigurationManager configurationManager)
        {
            _applicationProperties = applicationProperties;
            _punchRequestGenerator = punchRequestGenerator;
            _jsonManager = jsonManager;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Changes the object returned by the configuration manager in place, then saves its
        /// serialized form to application properties.
        /// </summary>
        private void SaveRecentCheckTime(CallList updatedCallItem)
        {
            if (updatedCallItem == null)
            {
                return;
            }

            var punchResponseData = _configurationManager.PunchResponseData;

            if (punchResponseData?.DutyCallsReponse?.callList == null)
            {
                return;
            }

            // Calls are matched by operationalTime alone, so if several share it, only the first
            // one is updated.
            var callListItem = punchResponseData.DutyCallsReponse.callList.Where(item => item.operationalTime == updatedCallItem.operationalTime).FirstOrDefault();

            // If no cached call has a matching operationalTime, FirstOrDefault returns null and
            // there is nothing to update.
            if (callListItem == null)
            {
                return;
            }

            callListItem.actualTime = updatedCallItem.actualTime;

            var serializedPunchResp = _jsonManager.SerializeToJson(punchResponseData);

            _applicationProperties.SaveProperty("PunchResponseData", serializedPunchResp, true);
        }

        public async Task<OperationResult> PunchCheckCallAsync(string sin, string pin, CallList callList)
        {
            try
            {
                // The stamp is made before the request and stays on the caller's object even if
                // the punch then fails. A null call still sends the punch but leaves the cache
                // unchanged.
                if (callList != null)
                {
                    callList.actualTime = DateTime.UtcNow;
                }

                var (requestData, operationDetail) = await _punchRequestGenerator.CreatePunchRequestDataAsync(sin, pin, RequestType.CheckCall).ConfigureAwait(false);
                if (operationDetail.IsError)
                {
                    // A failed request build is returned as the result without contacting the back
                    // end.
                    return new OperationResult(operationDetail);
                }

                const string commandName = "/clockin/1.0/punch";
                var serializedRequestData = _jsonManager.SerializeToJson(requestData);
                var operationResult = await _featureBaseWorkflow.SendRequestToBackEnd(serializedRequestData, commandName).ConfigureAwait(false);

                // The cache is updated only after the back end reports no error, so a failed punch
                // leaves the cached actualTime as it was.
                if (!operationResult.OperationDetail.IsError)
                {
                    SaveRecentCheckTime(callList);
                }

                return operationResult;
            }
            catch (OperationCanceledException cancelEx)
            {
                // Cancellation is logged and rethrown; other exceptions propagate without being
                // logged here.
                _loggingService.Warn("Operation canceled exception occured during punch : " + cancelEx.Message);
                throw;
            }
        }
    }
}
