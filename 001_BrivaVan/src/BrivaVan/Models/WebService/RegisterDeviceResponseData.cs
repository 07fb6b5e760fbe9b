/*
 * Returns a ClockInDeviceId and reports Response's code and message unchanged, so Response must be
 * set.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class RegisterDeviceResponseData : IResponse
    {
        public Response Response;

        public string ClockInDeviceId;

        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Response.Code, Response.Message);
        }
    }
}
