/*
 * Wraps the outcome of a portal login as an IResponse; GetOperationDetail reads only IsSuccess and
 * never looks at Response.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;

namespace BrivaVan.Models.SearchForWork
{
    public class PortalLoginResult : IResponse
    {
        public Response Response { get; set; }

        public bool IsSuccess { get; set; }

        public LoginFailureEnum ReasonForFailure { get; set; }

        public OperationDetail GetOperationDetail()
        {
            if (IsSuccess)
            {
                return new OperationDetail(0);
            }
            else
            {
                // Every failure maps to the same code 998, so the specific cause is kept only in
                // ReasonForFailure.
                return new OperationDetail(998);
            }
        }
    }
}
