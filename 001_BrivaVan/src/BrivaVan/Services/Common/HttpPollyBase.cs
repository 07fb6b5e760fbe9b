using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;

namespace BrivaVan.Services.Common
{
    /// <summary>
    /// Base of the tenant web API services: JSON over one HttpClient, each request retried by
    /// Polly on network failures and server errors. Requests need the token of LoginUserCommon,
    /// unless SetDevLogin was called. The API root is the derived service's BaseAPIUrl.
    /// </summary>
    public abstract class HttpPollyBase
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Three retries after 1, 2 and 4 seconds.
        /// </summary>
        private readonly AsyncRetryPolicy<HttpResponseMessage> _retryPolicy = Policy
            .Handle<HttpRequestException>()
            .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500)
            .WaitAndRetryAsync(3, attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt - 1)));

        private string _authToken;
        private bool _isDevLogin;

        private string ApiBaseUrl => GetType().GetProperty("BaseAPIUrl")?.GetValue(this) as string;

        /// <summary>
        /// Lets requests go without a login token, for a test back end.
        /// </summary>
        protected void SetDevLogin()
        {
            _isDevLogin = true;
        }

        /// <summary>
        /// Posts the credentials to "login" and keeps the returned token for the requests that
        /// follow; returns the token.
        /// </summary>
        protected async Task<string> LoginUserCommon(LoginRequest request)
        {
            var uri = new Uri(new Uri(ApiBaseUrl), "login");
            var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = ToJsonContent(request) }, false).ConfigureAwait(false);
            _authToken = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            return _authToken;
        }

        /// <summary>
        /// The number of records of the resource, from "&lt;resource&gt;/count".
        /// </summary>
        protected async Task<int> GetCountCommon(WebAPIRequest request)
        {
            var uri = new Uri(WebAPIRequest.GetWebApiUri(ApiBaseUrl, request) + "/count");
            return await GetCommon<int>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts item as JSON to the resource and returns the reply read as T.
        /// </summary>
        protected async Task<T> PostCommon<T>(WebAPIRequest request, object item)
        {
            var uri = WebAPIRequest.GetWebApiUri(ApiBaseUrl, request);
            var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = ToJsonContent(item) }).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        protected async Task<T> GetCommon<T>(Uri uri)
        {
            var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, uri)).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// A new message is built for each try, as a sent one cannot be sent again. Throws
        /// UnauthorizedAccessException without a token (or on 401) and HttpRequestException on any
        /// other failure left after the retries.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> createRequest, bool needsToken = true)
        {
            if (needsToken && _authToken == null && !_isDevLogin)
            {
                throw new UnauthorizedAccessException("Not logged in to the web API.");
            }

            var response = await _retryPolicy.ExecuteAsync(() =>
            {
                var request = createRequest();
                if (_authToken != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _authToken);
                }
                return _httpClient.SendAsync(request);
            }).ConfigureAwait(false);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException("The web API refused the credentials.");
            }
            response.EnsureSuccessStatusCode();
            return response;
        }

        private static StringContent ToJsonContent(object item)
        {
            return new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        }
    }
}
