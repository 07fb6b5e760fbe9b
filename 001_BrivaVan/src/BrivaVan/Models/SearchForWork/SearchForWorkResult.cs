/*
 * Pairs a SearchForWorkModel with the service Response that reports how the search went.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;

namespace BrivaVan.Models.SearchForWork
{
    public class SearchForWorkResult : IResponse
    {
        public Response Response { get; set; }

        public SearchForWorkModel SearchForWorkModel { get; set; }

        public OperationDetail GetOperationDetail()
        {
            // Hands the result straight to Response, which throws NullReferenceException if it was
            // never set.
            return Response.GetOperationDetail();
        }
    }
}
