/*
 * Carries a clock-in id, a user name and an encrypted password string.
 */
namespace BrivaVan.Models.WebService
{
    public class UserAuthTokenRequest
    {
        public string ClockInId;
        public string UserName;
        public string EncryptedPassword;
    }
}
