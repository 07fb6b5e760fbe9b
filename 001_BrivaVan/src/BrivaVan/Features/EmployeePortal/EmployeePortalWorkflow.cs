/*
 * Fetches the employee portal configuration for the stored credentials and keeps it for the app.
 * GetEmployeePortalConfig issues a GET carrying the clock-in id and pin. SetAppPortalConfig then
 * checks the result and, only on a successful response, hands the raw response text to the
 * configuration manager and sets the "PortalConfigRefreshed" property. The returned boolean tells
 * whether the configuration was stored.
 */
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Services.Webservice;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.Features.EmployeePortal
{
    public class EmployeePortalWorkflow : IEmployeePortalWorkflow
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IRestService _restService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ICredentials _credentials;

        /// <summary>
        /// The container uses this constructor, which takes the data service from the Xamarin.Forms
        /// DependencyService; the other constructor accepts it as a parameter.
        /// </summary>
        [InjectionConstructor]
        public EmployeePortalWorkflow(ILoggingService loggingService, IRestService restService, IApplicationProperties applicationProperties, ICredentials credentials, IConfigurationManager configurationManager)
        {
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _restService = restService;
            _applicationProperties = applicationProperties;
            _credentials = credentials;
            _configurationManager = configurationManager;
        }

        public EmployeePortalWorkflow(IDataService dataService, ILoggingService loggingService, IRestService restService, IApplicationProperties applicationProperties, ICredentials credentials, IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
            _dataService = dataService;
            _loggingService = loggingService;
            _restService = restService;
            _applicationProperties = applicationProperties;
            _credentials = credentials;
        }

        public async Task<bool> GetEmployeePortalConfig()
        {
            var result = await RetrieveEmployeePortalConfig().ConfigureAwait(false);

            var operationSucessful = SetAppPortalConfig(result);

            return operationSucessful;
        }

        private async Task<OperationResult> RetrieveEmployeePortalConfig()
        {
            var clockinId = _credentials.ObnedorCode;
            var employeeIdPin = _credentials.Pin;

            // Values are concatenated without URL encoding; clockinId "A1" and pin "99" give
            // "employeeapp/1.0/engagement/config?clockinId=A1&employeePin=99".
            var webserviceUrl = "employeeapp/1.0/engagement/config?clockinId=" + clockinId + "&employeePin=" + employeeIdPin;

            var result = await _restService.SendRequestToBackEnd("", webserviceUrl, HttpMethod.Get);

            return result;
        }

        private bool SetAppPortalConfig(OperationResult result)
        {
            // An error detail or a missing response object means nothing is stored and false is
            // returned.
            if (result.OperationDetail.IsError || result.ResponseObject == null)
            {
                return false;
            }

            // This cast throws InvalidCastException if the response object is of another type.
            if ((PortalConfigResponseData)result.ResponseObject == null)
            {
                return false;
            }

            // The configuration manager receives the raw response text, not the parsed object.
            var responseRaw = result.RawContent;

            var operationFlag = false;

            // Without an error flag, only error code 0 counts as success; any other code returns
            // false and stores nothing.
            if (result.ResponseObject != null && result.OperationDetail.ErrorCode == 0)
            {
                _configurationManager.SetEmployeePortalConfig(responseRaw);

                _applicationProperties.SaveProperty("PortalConfigRefreshed", true, true);

                operationFlag = true;
            }

            return operationFlag;
        }
    }
}
