/*
 * Builds clock-in punches and logins and sends them to the back end. ExecutePunchRequest saves
 * application properties, asks the request generator for request data and rejects non-login
 * requests that carry no GPS data. It then runs SendPunchRequestWorkflow through the feature
 * workflow's non-UI runner. SendPunchRequestWorkflow picks the endpoint from the request's runtime
 * type, posts the serialized data and tags the result with the request's call type. The loading
 * indicator is hidden on every exit from ExecutePunchRequest, whether it returns or throws.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Services.Webservice;
using BrivaVan.Settings;

namespace BrivaVan.Features.Duty
{
    public class DutyPunchWorkflow : IDutyPunchWorkflow
    {
        private readonly IJsonManager _jsonManager;
        private readonly IRestService _restService;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IPunchRequestGenerator _punchRequestGenerator;
        private readonly ITranslator _translator;

        public DutyPunchWorkflow(IActivityIndicatorService activityIndicatorService, IApplicationProperties applicationProperties, IFeatureBaseWorkflow featureBaseWorkflow, IJsonManager jsonManager, IPunchRequestGenerator punchRequestGenerator, IRestService restService, ITranslator translator)
        {
            _activityIndicatorService = activityIndicatorService;
            _applicationProperties = applicationProperties;
            _punchRequestGenerator = punchRequestGenerator;
            _translator = translator;
            _jsonManager = jsonManager;
            _restService = restService;
            _featureBaseWorkflow = featureBaseWorkflow;
        }

        public async Task<OperationResult> SendPunchRequestWorkflow(IRequest requestData)
        {
            // A LoginRequestData goes to the login endpoint; every other IRequest goes to the
            // punch endpoint.
            var commandName = requestData is LoginRequestData ? "/clockin/1.0/login" : "/clockin/1.0/punch";
            var operationResult = await _restService.SendRequestToBackEnd(_jsonManager.SerializeToJson(requestData), commandName, HttpMethod.Post).ConfigureAwait(false);

            var requestType = requestData.GetCallType();
            // The detail is tagged with the request's call type whether or not the request
            // succeeded.
            operationResult.OperationDetail.RequestType = requestType;

            return operationResult;
        }

        public async Task<OperationResult> ExecutePunchRequest(string sin, string pin, RequestType requestType, bool isLogin = false, bool isNFCScan = false)
        {
            OperationResult operationResult = null;
            try
            {
                _applicationProperties.SaveAllProperties();

                //Create punch request data
                var requestResult = await _punchRequestGenerator.CreatePunchRequestDataAsync(sin, pin, requestType, isLogin, isNFCScan);

                if (requestResult.operationDetail.IsError)
                {
                    return await Task.Run(() => new OperationResult(requestResult.operationDetail));
                }

                var requestData = requestResult.requestData;

                // Logins may go without GPS data. Any other request whose GPS data is missing, or
                // whose request data is null, fails with code 998 and is never sent.
                if (requestResult.operationDetail.IsError || (!isLogin && requestData?.GetGpsData() == null))
                {
                    return new OperationResult(new OperationDetail(998, "SendPunchRequestWorkflow=>GPS Data is null!"));
                }

                operationResult = await _featureBaseWorkflow.RunNonUiWorkflow(() => SendPunchRequestWorkflow(requestData)).ConfigureAwait(false);

                // A null result from the non-UI runner becomes a code 998 error rather than a null
                // return.
                return operationResult ?? new OperationResult(new OperationDetail(998, "OkButtonTapPunchRequest"));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            finally
            {
                // Runs on every exit, including the early error returns and a rethrown
                // cancellation, so the indicator is hidden even though this method does not show
                // it.
                _activityIndicatorService.ShowLoading(false);
            }
        }
    }
}
