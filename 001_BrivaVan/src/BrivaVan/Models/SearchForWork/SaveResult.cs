/*
 * Wraps the outcome of a save as an IResponse, with an operation detail taken from IsSuccess
 * alone.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;

namespace BrivaVan.Models.SearchForWork
{
    public class SaveResult : IResponse
    {
        public Response Response { get; set; }

        public bool IsSuccess { get; set; }

        public SaveFailureEnum ReasonForFailure { get; set; }

        public OperationDetail GetOperationDetail()
        {
            if (IsSuccess)
            {
                return new OperationDetail(0);
            }
            else
            {
                // Every failure becomes code 998, so callers that need the cause must read
                // ReasonForFailure.
                return new OperationDetail(998);
            }
        }
    }
}
