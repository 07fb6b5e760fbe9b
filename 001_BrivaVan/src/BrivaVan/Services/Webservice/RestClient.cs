using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BrivaVan.Interfaces;

namespace BrivaVan.Services.Webservice
{
    /// <summary>
    /// The HTTP transport of RestService: one HttpClient whose bearer and accepted content type are
    /// set once and then carried by every call. Each body carries its own content type.
    /// </summary>
    public class RestClient : IRestClient
    {
        public RestClient()
        {
            Client = new HttpClient();
        }

        /// <summary>
        /// The underlying HttpClient.
        /// </summary>
        public object Client { get; set; }

        private HttpClient HttpClient => (HttpClient)Client;

        public Task<HttpResponseMessage> PostAsync(string url, HttpContent httpContent, CancellationToken cancellationToken)
        {
            return HttpClient.PostAsync(url, httpContent, cancellationToken);
        }

        public Task<HttpResponseMessage> GetAsync(string url, CancellationToken cancellationToken)
        {
            return HttpClient.GetAsync(url, cancellationToken);
        }

        public Task<HttpResponseMessage> PutAsync(string url, HttpContent httpContent, CancellationToken cancellationToken)
        {
            return HttpClient.PutAsync(url, httpContent, cancellationToken);
        }

        /// <summary>
        /// The content type later calls accept in reply.
        /// </summary>
        public void SetContentType(string contentType)
        {
            HttpClient.DefaultRequestHeaders.Accept.Clear();
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
        }

        public void SetAuthorizationHeader(string bearerKey, string bearerToken)
        {
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(bearerKey, bearerToken);
        }
    }
}
