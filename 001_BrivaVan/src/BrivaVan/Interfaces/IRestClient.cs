/*
 * HTTP client contract over System.Net.Http: post, get and put each take a CancellationToken and
 * return the HttpResponseMessage unparsed, while header setters and an object-typed Client
 * complete it.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface IRestClient
    {
        object Client { get; set; }
        Task<HttpResponseMessage> PostAsync(string url, HttpContent httpContent, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetAsync(string url, CancellationToken cancellationToken);
        Task<HttpResponseMessage> PutAsync(string url, HttpContent httpContent, CancellationToken cancellationToken);
        void SetContentType(string contentType);
        void SetAuthorizationHeader(string bearerKey, string bearerToken);
    }
}
