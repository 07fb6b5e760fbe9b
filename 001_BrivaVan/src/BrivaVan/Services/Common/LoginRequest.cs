namespace BrivaVan.Services.Common
{
    /// <summary>
    /// Credentials posted to the tenant web API's login.
    /// </summary>
    public class LoginRequest
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
