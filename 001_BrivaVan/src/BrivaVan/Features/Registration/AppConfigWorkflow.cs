/*
 * Handles device registration, manager-app login, employee RFID assignment and site-detail lookup
 * against the back end, then loads the app's custom configuration. Registration and manager login
 * both finish in GetCustomConfig. That method fetches config only while the stored
 * "ReadyToCallConfigAPI" flag is true, treating a missing flag as true, and clears the flag after
 * each fetch. A second call therefore does nothing until the flag is set again. Manager login sets
 * the flag before calling. SetAppConfig hands the raw config JSON to the configuration manager,
 * sets the logo and marks the theme as changed. Each workflow returns the RestService result to
 * its caller.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using Newtonsoft.Json;

using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Services.Webservice;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Features.Registration
{
    public class AppConfigWorkflow : IAppConfigWorkflow
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IRestService _restService;
        private readonly IJsonManager _jsonManager;
        private readonly IAppLockService _appLockService;

        public AppConfigWorkflow(IApplicationProperties applicationProperties, IConfigurationManager configurationManager, IRestService restService, IJsonManager jsonManager, IAppLockService appLockService)
        {
            _configurationManager = configurationManager;
            _applicationProperties = applicationProperties;
            _restService = restService;
            _jsonManager = jsonManager;
            _appLockService = appLockService;
        }

        public async Task<OperationResult> RegisterationWorkFlow(RegisterDeviceRequestData requestData)
        {
            _applicationProperties.SaveAllProperties();
            var result = await _restService
                .SendRequestToBackEnd(_jsonManager.SerializeToJson(requestData), "/clockin/1.0/register",
                    HttpMethod.Post).ConfigureAwait(false);

            // If ResponseObject holds a different type, this cast throws. A null value passes
            // through and is handled by the check below.
            var response = (RegisterDeviceResponseData)result.ResponseObject;
            if (!result.OperationDetail.IsError && response != null)
            {
                _applicationProperties.SaveProperty("ClockInDeviceId", response.ClockInDeviceId, true);
                // Config is fetched only after a successful registration that returned a response.
                // Its outcome decides below whether navigation goes to Home.
                var configSetupOk = await GetCustomConfig();
               // This check sits inside the non-error branch. The failure time is recorded in UTC
               // shifted by the stored DateTimeDiffSecs; for example, a stored value of 30 records
               // the current time plus 30 seconds. The stored value must be a boxed double, or the
               // unboxing cast throws.
               if (result.OperationDetail.ErrorCode == (int)ErrorStatuses.TooLateToRegister)
                {
                    _appLockService.SaveRegistrationFailureTime(DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs")));
                }
                if (configSetupOk)
                {
                    // When the config is not saved, NavToPage keeps whatever value RestService
                    // returned.
                    result.NavToPage = NavigateToPage.Home;
                }
            }
            return result;
        }
        public async Task<OperationResult> ManagerAppEmployeeRfidWorkflow(EmployeeRfidModel employeeRfidModel)
        {
            // Only UserAuthToken is URL-encoded. The pin and rfid values are appended as they are,
            // and the PUT is sent with no body.
            var endPoint = "/managerapp/1.0/employeerfid" + "?UserAuthToken=" + HttpUtility.UrlEncode(employeeRfidModel.UserAuthToken)
            + "&pin=" + employeeRfidModel.pin + "&rfid=" + employeeRfidModel.rfid;

            var result = await _restService
            .SendRequestToBackEnd(null, endPoint, HttpMethod.Put);
            return result;

        }

        public async Task<OperationResult> ManangerAppRegisterationWorkFlow(UserAuthTokenRequest requestData)
        {
            _applicationProperties.SaveAllProperties();
            // The encrypted password is URL-encoded so that characters such as '+' and '/' survive
            // the query string. UserName and ClockInId are appended raw.
            var endPoint = "/managerapp/1.0/login" + "?UserName=" + requestData.UserName
            + "&EncryptedPassword=" + HttpUtility.UrlEncode(requestData.EncryptedPassword) + "&ClockInId=" + requestData.ClockInId;

            var result = await _restService
                .SendRequestToBackEnd(null, endPoint, HttpMethod.Get).ConfigureAwait(false);

            var response = (UserAuthTokenResponse)result.ResponseObject;
            // The early return leaves the stored token and the config flag untouched when the call
            // fails or returns no token.
            if (result.OperationDetail.IsError || response == null || String.IsNullOrEmpty(response.UserAuthToken))
            {                
                return result;
            }
            
            _applicationProperties.SaveProperty("ManagerUserAuthToken", response.UserAuthToken, true);
            // Setting the flag makes the following GetCustomConfig really fetch. Its bool result
            // is discarded, so the login result does not reflect whether config was applied.
            _applicationProperties.SaveProperty("ReadyToCallConfigAPI", true, true);
            await GetCustomConfig();
            return result;
        }

        //This is needed after registration
        public async Task<bool> GetCustomConfig()
        {
            if ((bool)_applicationProperties.GetValueForKeyWithDefault("ReadyToCallConfigAPI", true, true))
            {
                var result = await _restService.RequestConfigFromBackEndAsync().ConfigureAwait(false);
                // The flag is cleared whether or not the fetch succeeded, so later calls do not
                // retry a failed config load.
                _applicationProperties.SaveProperty("ReadyToCallConfigAPI", false, true);
                return SetAppConfig(result);
            }
            return false;
        }

        private bool SetAppConfig(OperationResult result)
        {
            if (result.OperationDetail.IsError || result.ResponseObject == null)
            {
                return false;
            }

            var config = (ConfigResponseData)result.ResponseObject;
            if (config == null)
            {
                return false;
            }

            var contentBrivaVanConfig = result.RawContent;

            var bSaveSuccess = false;
            // Config is applied only when the error code is exactly Ok. A non-error result with
            // any other code returns false and saves nothing.
            if (result.ResponseObject != null && result.OperationDetail.ErrorCode == (int)ErrorStatuses.Ok)
            {
                // The raw response body is what gets stored, not the deserialized
                // ConfigResponseData.
                _configurationManager.SetBrivaVanConfig(contentBrivaVanConfig);
                _configurationManager.SetLogoUrl();
                _applicationProperties.SaveProperty("IsThemeChanged", true, true);
                bSaveSuccess = true;
            }

            return bSaveSuccess;
        }

        public async Task<OperationResult> ManangerAppSiteDetailsWorkFlow(SiteDetailsRequestData requestData)
        {
            _applicationProperties.SaveAllProperties();
            //Get site details using app token and SIN
            var endPoint = "/managerapp/1.0/sitedetails" + "?SIN=" + requestData.SIN
            + "&UserAuthToken=" + HttpUtility.UrlEncode(requestData.UserAuthToken);

            var result = await _restService
            .SendRequestToBackEnd(null, endPoint, HttpMethod.Get).ConfigureAwait(false);

            var siteDetailsResponse = (SiteDetailsResponseData)result.ResponseObject;
            if (!result.OperationDetail.IsError)
            {
                // Site details are stored as JSON only for a non-error result whose response has
                // credentials. Otherwise nothing is saved, but the result is still returned.
                if(siteDetailsResponse?.ZumeroCredentials!= null)                
                {
                    _applicationProperties.SaveProperty("SiteDetailsResponseData", _jsonManager.SerializeToJson(siteDetailsResponse), true);
                }
            }
            return result;

        }
    }
}
