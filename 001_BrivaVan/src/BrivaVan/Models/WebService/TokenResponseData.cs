/*
 * Holds PhotoToken and VideoToken plus a Response. GetOperationDetail passes Response.Code and
 * Response.Message to OperationDetail and throws NullReferenceException when Response is null.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class TokenResponseData : IResponse
    {
        public Response Response;

        public string PhotoToken { get; set; }
        
        public string VideoToken { get; set; }

        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Response.Code, Response.Message, "");
        }
    }
}
