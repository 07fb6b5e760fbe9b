/*
 * Carries the UserAuthToken and reports a failure when the service signals success but sends no
 * token.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class UserAuthTokenResponse : IResponse
    {
        public Response Response;
        public string UserAuthToken;

        public OperationDetail GetOperationDetail()
        {
            // Code 0 with a null or empty token becomes 998; any other case, including nonzero
            // codes, passes Response's code and message through.
            if (Response.Code == 0 && string.IsNullOrEmpty(UserAuthToken))
            {
                return new OperationDetail(998, "User authentication failed");
            }
            else
            {
                return new OperationDetail(Response.Code, Response.Message);
            }
        }
    }
}
