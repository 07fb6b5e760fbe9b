/*
 * Holds the code and message that every other IResponse type here carries; GetOperationDetail
 * wraps both fields unchanged.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class Response : IResponse
    {
        public int Code;
        public string Message;

          public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Code, Message);
        }
    }
}
