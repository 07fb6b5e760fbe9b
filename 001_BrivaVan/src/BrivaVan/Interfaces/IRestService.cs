/*
 * Backend call contract returning OperationResult or OperationDetail; the HttpMethod here is
 * BrivaVan's own enum, defaulting to Post.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Services.Webservice;

namespace BrivaVan.Interfaces
{
    public interface IRestService
    {
        Task<OperationResult> RequestConfigFromBackEndAsync();
        Task<OperationResult> SendRequestToBackEnd(string requestJson, string path, HttpMethod httpMethod = HttpMethod.Post);
        Task<OperationDetail> Authenticate();
    }
}
