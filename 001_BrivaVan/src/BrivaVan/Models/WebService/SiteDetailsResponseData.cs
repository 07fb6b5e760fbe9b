/*
 * Decides the outcome of a site details lookup, checking the Zumero credentials first and Response
 * only after that.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class SiteDetailsResponseData : IResponse
    {
        public Response Response;
        public int Id;
        public string SiteName;

        public ZumeroCredentials ZumeroCredentials;

        public OperationDetail GetOperationDetail()
        {
            // Credentials with both a username and a password count as success, even when Response
            // holds an error code.
            if(ZumeroCredentials != null && ZumeroCredentials.password != null && ZumeroCredentials.username != null)
            {
                return new OperationDetail(0);
            }

            // Without full credentials, a nonzero service code passes through, but its message is
            // dropped; a null Response would throw here.
            if(Response.Code != 0)
            {
                return new OperationDetail(Response.Code);
            }

            // A zero code with missing credentials becomes a custom denial with code 998.
            return new OperationDetail(998, "Access to Site Denied", ErrorSource.Custom);
        }
    }
}
