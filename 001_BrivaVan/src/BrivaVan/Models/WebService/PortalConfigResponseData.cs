/*
 * Carries an EmployeePortalConfig and builds an operation detail from the code and message in
 * Response, so Response must be set before that call.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.Config;

namespace BrivaVan.Models.WebService
{
    public class PortalConfigResponseData : IResponse
    {
        public EmployeePortalConfig EmployeePortalConfig;

        public Response Response;

        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Response.Code, Response.Message);
        }
    }
}
