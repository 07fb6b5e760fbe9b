/*
 * Sends JSON requests to the back end through an injected REST client and wraps outcomes in an
 * OperationResult or OperationDetail. A request goes through SendRequestToBackEnd, then
 * SendWebRequest, then SetHeaders, which re-authenticates when the token has expired and sets the
 * bearer header from the access_token application property. It then reaches the POST, GET or PUT
 * helper, and ProcessResponseMessage finally turns the HTTP response into a result. Authenticate
 * posts form content to the OAuth URL and saves the token and its expiry as application
 * properties, which later SetHeaders calls read.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using ICredentials = BrivaVan.Interfaces.ICredentials;

namespace BrivaVan.Services.Webservice
{
    public class RestService : IRestService
    {
        /// <summary>
        /// The back end's address from BRIVAVAN_API_URL; unset, the company's hosts below. The token
        /// URL keeps its path on this host.
        /// </summary>
        private static readonly string ApiUrl = Environment.GetEnvironmentVariable("BRIVAVAN_API_URL");

        /// <summary>
        /// Every call shares this client. SetHeaders and SetHeadersForAuthentication change its
        /// content type and authorization before sending, so each request sets its content type
        /// again rather than relying on the last one.
        /// </summary>
        private readonly IRestClient _client;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IJsonManager _jsonManager;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly INetworkManager _networkManager;

        public RestService(IConfigurationManager configurationManager,
                        ICredentials credentials,
                        IRestClient client,
                        IApplicationProperties applicationProperties,
                        IJsonManager jsonManager,
                        ILoggingService loggingService,
                        ITranslator translator,
                        INetworkManager networkManager)
        {
            _client = client;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _applicationProperties = applicationProperties;
            _jsonManager = jsonManager;
            _loggingService = loggingService;
            _translator = translator;
            _networkManager = networkManager;
        }

        /// <summary>
        /// Sets the form content type, posts the OAuth content, and on success saves access_token
        /// and expires_on. An error in the response returns that response's detail. A WebException
        /// before any response becomes a detail whose code is the web status. Any other exception
        /// becomes GenericWebServiceError.
        /// </summary>
        public async Task<OperationDetail> Authenticate()
        {
            HttpResponseMessage httpResponseMessage = null;
            OperationResult result = null;
            try
            {
                SetHeadersForAuthentication();
                // With BRIVAVAN_API_URL unset, the configured OAuth URL is used as it is.
                // Otherwise only its path and query are kept, and because that path is absolute,
                // it replaces any path on the variable's value rather than extending it.
                var url = ApiUrl == null ? new Uri(Settings.Constants.OAuthUrl) : new Uri(new Uri(ApiUrl), new Uri(Settings.Constants.OAuthUrl).PathAndQuery);
                var content = NetworkManager.GetOAuthContent();
                httpResponseMessage = await GetContent(url, content, CancellationToken.None).ConfigureAwait(false);

                result = await ProcessResponseMessage(httpResponseMessage, Settings.Constants.OAuthUrl);
                var oauthResponse = (OAuthResponseData)result.ResponseObject;
                // Both an error detail and a missing response object end the call here without
                // touching the stored token.
                if (result.OperationDetail.IsError || oauthResponse == null)
                {
                    return result.OperationDetail;
                }
                else
                {
                    //Authentication successful, save to app properties
                    _applicationProperties.SaveProperty("access_token", oauthResponse.Access_Token, false);
                    _applicationProperties.SaveProperty("expires_on", oauthResponse.Expires_On, true);
                }                
            }
            catch(WebException ex)
            {
                _loggingService.Warn($"WebException: Status={ex.Status}");
                _loggingService.Debug($"WebException: {ex.StackTrace}");
                // If a response had already arrived, the method goes on to the final return
                // instead.
                if (httpResponseMessage == null)
                    return new OperationDetail((int)ex.Status, ex.Message, ErrorSource.Http) { Exception = ex };
            }
            catch (Exception ex)
            {
                _loggingService.Warn($"Exception during authentication. Message : {ex?.Message}");
                _loggingService.Debug($"Exception during authentication. Stacktrace: {ex?.StackTrace}");
                return new OperationDetail((int)ErrorCodes.GenericWebServiceError, ex, "Authenticate");
            }

            // Reached after a successful save or after a WebException that came with a response. A
            // null result yields a custom error with code 998 and the translated
            // AuthenticateResultIsNull text.
            return result != null ? result.OperationDetail : new OperationDetail(998, _translator.GetValue("AuthenticateResultIsNull"), ErrorSource.Custom);
        }

        /// <summary>
        /// ModifiedDateTime comes from GetModifiedTime, so an unregistered app sends 0 and a
        /// registered one sends the stored config's value.
        /// </summary>
        public async Task<OperationResult> RequestConfigFromBackEndAsync()
        {
            var request = new ConfigRequestData()
            {
                DatabaseId = _credentials.ObnedorCode,
                ModifiedDateTime = GetModifiedTime()
            };

            string jsonMapperRequest = _jsonManager.SerializeToJson(request);

            return await SendRequestToBackEnd(jsonMapperRequest, "/employeeapp/1.0/config", HttpMethod.Post).ConfigureAwait(false);
        }

        /// <summary>
        /// Defaults to POST. OperationCanceledException is logged and rethrown; failures of the
        /// HTTP call itself come back inside the OperationResult.
        /// </summary>
        public async Task<OperationResult> SendRequestToBackEnd(string jsonRequestStr, string path, HttpMethod httpMethod = HttpMethod.Post)
        {
            try
            {
                return await SendWebRequest(jsonRequestStr, path, httpMethod).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Operation canceled during web request: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Returns null when either part is null. A path starting with "/" replaces the base's own
        /// path.
        /// </summary>
        private Uri GetValidUrl(string baseUrl, string path)
        {
            if (baseUrl != null)
            {
                var apiUri = new Uri(baseUrl);
                if (path != null)
                    return new Uri(apiUri, path);
            }

            return null;
        }

        /// <summary>
        /// Sets the JSON content type and re-authenticates when the network manager reports an
        /// expired token, then sends whatever access_token is stored. A stored token is used even
        /// if re-authentication just failed. Only when no token is stored does the result become
        /// the authentication detail, or NoSasToken when authentication was not attempted.
        /// </summary>
        private async Task<OperationDetail> SetHeaders()
        {
            _client.SetContentType("application/json");

            OperationDetail authDetail = null;

            if (_networkManager.IsTokenExpired())
            {
                authDetail = await Authenticate().ConfigureAwait(false);
            }

            if (_applicationProperties.ContainsKey("access_token"))
            {
                _client.SetAuthorizationHeader("Bearer", (string)_applicationProperties.GetValueForKey("access_token"));
                return new OperationDetail((int)ErrorCodes.NoError);
            }
            else if(authDetail == null)
                return new OperationDetail((int)ErrorCodes.NoSasToken, _translator.GetValue("NoSasToken"), ErrorSource.Custom);

            return authDetail;
        }

        private void SetHeadersForAuthentication()
        {
            _client.SetContentType("application/x-www-form-urlencoded");
        }

        /// <summary>
        /// Sends a POST. Exceptions are logged and rethrown so the caller's catch blocks decide the
        /// result.
        /// </summary>
        private async Task<HttpResponseMessage> GetContent(Uri url, HttpContent content, CancellationToken cancellationToken)
        {
            HttpResponseMessage responseMessage = null;
            try
            {
                responseMessage = await _client.PostAsync(url.ToString(), content, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                _loggingService.Warn($"Exception occured when making http request: Exception Message : {ex.Message}");
                throw;
            }

            return responseMessage;
        }

        private async Task<HttpResponseMessage> PutContent(Uri url, HttpContent content, CancellationToken cancellationToken)
        {
            HttpResponseMessage responseMessage = null;
            try
            {
                responseMessage = await _client.PutAsync(url.ToString(), content, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                _loggingService.Warn($"Exception occured when making http request: Exception Message : {ex.Message}");
                throw;
            }

            return responseMessage;
        }

        private async Task<HttpResponseMessage> GetContentByHttpGet(Uri url, CancellationToken cancellationToken)
        {
            HttpResponseMessage responseMessage = null;
            try
            {
                responseMessage = await _client.GetAsync(url.ToString(), cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                _loggingService.Warn($"Exception occured when making http request: Exception Message : {ex.Message}");
                throw;
            }

            return responseMessage;
        }

        /// <summary>
        /// Returns 0 when IsRegistered is missing or false.
        /// </summary>
        private ulong GetModifiedTime()
        {
            //if app is registered, send request with modified datetime
            if (_applicationProperties.ContainsKey("IsRegistered") &&
                (bool)_applicationProperties.GetValueForKey("IsRegistered"))
            {
                return _configurationManager.Config.ModifiedDateTime;
            }

            //if app is not registered, no modified datetime is sent
            return 0;
        }

        /// <summary>
        /// A null method means POST. A header error returns before anything is sent. Methods other
        /// than Post, Get and Put send nothing and leave the response null, which
        /// ProcessResponseMessage reports as having no server response.
        /// </summary>
        private async Task<OperationResult> SendWebRequest(string requestJson, string path, HttpMethod? httpMethod = null)
        {
            httpMethod = httpMethod ?? HttpMethod.Post;
            _loggingService.Trace("About to send web request");

            OperationDetail settingsDetail = await SetHeaders().ConfigureAwait(false);

            if (settingsDetail.IsError)
                return new OperationResult(string.Empty, settingsDetail);

            HttpResponseMessage httpResponseMessage = null;
            try
            {
                // Without the environment variable, the built-in gateway base is used; with it,
                // the path is joined onto the variable's value.
                var url = GetValidUrl(ApiUrl ?? "https://api-gateway.example", path);
                // A null or empty body is sent as null content.
                StringContent content = string.IsNullOrEmpty(requestJson) ? null : new StringContent(requestJson, Encoding.UTF8, "application/json");

                if (httpMethod == HttpMethod.Post)
                {
                    httpResponseMessage = await GetContent(url, content, CancellationToken.None).ConfigureAwait(false);
                }
                else if (httpMethod == HttpMethod.Get)
                {
                    httpResponseMessage = await GetContentByHttpGet(url, CancellationToken.None).ConfigureAwait(false);
                }
                else if (httpMethod == HttpMethod.Put)
                {
                    httpResponseMessage = await PutContent(url, content, CancellationToken.None).ConfigureAwait(false);
                }
            }
            catch (WebException ex)
            {
                _loggingService.Warn($"WebException: Status={ex.Status}");
                _loggingService.Debug($"WebException: {ex.StackTrace}");

                var webExOpDetail = new OperationDetail((int)ex.Status, ex.Message, ErrorSource.Http, $"Path: {path} {ex.StackTrace}");
                webExOpDetail.Exception = ex;

                // When a response had already arrived, the method continues to
                // ProcessResponseMessage with it.
                if (httpResponseMessage == null)
                    return new OperationResult(string.Empty, webExOpDetail);
            }
            catch (Exception ex)
            {
                _loggingService.Warn($"Exception during web request. Message : {ex?.Message}");
                _loggingService.Debug($"Exception during web request. Stacktrace: {ex?.StackTrace}");
                return new OperationResult(ex?.Message, new OperationDetail((int)ErrorCodes.GenericWebServiceError, ex, $"Path: {path} "));
            }

            OperationResult result = await ProcessResponseMessage(httpResponseMessage, path).ConfigureAwait(false);
            // Error results that have no extra info get the request path, so the failing endpoint
            // can be told apart.
            if (result != null && result.OperationDetail?.IsError == true && string.IsNullOrEmpty(result.OperationDetail.ExtraInfo))
                result.OperationDetail.ExtraInfo = path;

            return result;
        }

        /// <summary>
        /// Starts from a "no response" GenericWebServiceError. A success status with a non-empty
        /// body becomes NoError and is passed, with the JSON, path and JSON manager, to
        /// OperationResult. A success with an empty body gives NullResponseContent. A failure
        /// status keeps the HTTP status code and reason phrase, e.g. 404 and "Not Found", with the
        /// path as extra info.
        /// </summary>
        private async Task<OperationResult> ProcessResponseMessage(HttpResponseMessage httpResponseMessage, string path)
        {
            OperationDetail eventDetail = new OperationDetail((int)ErrorCodes.GenericWebServiceError, "No Server Http Response Message Recieved",
                                        ErrorSource.Http);
            string responseJson = string.Empty;

            if (httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode)
            {
                // The using block disposes the response content once its text has been read.
                using (HttpContent responseContent = httpResponseMessage.Content)
                {
                    responseJson = await responseContent.ReadAsStringAsync().ConfigureAwait(false);
                }

                eventDetail = string.IsNullOrEmpty(responseJson)
                    ? new OperationDetail((int)ErrorCodes.NullResponseContent, _translator.GetValue("NoResponseContent"), ErrorSource.Custom)
                    : new OperationDetail((int)ErrorCodes.NoError, ErrorSource.Http);
            }
            else if (httpResponseMessage != null)
            {
                eventDetail = new OperationDetail((int)httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase,
                                        ErrorSource.Http, path);
            }

            return eventDetail.IsError ? new OperationResult(eventDetail) : new OperationResult(responseJson, eventDetail, path, _jsonManager);
        }
    }
}
