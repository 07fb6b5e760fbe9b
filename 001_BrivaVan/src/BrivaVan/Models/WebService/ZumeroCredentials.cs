/*
 * A username and password pair; SiteDetailsResponseData treats it as complete only when both are
 * non-null.
 */
namespace BrivaVan.Models.WebService
{
    public class ZumeroCredentials
    {
        public string password { get; set; }
        public string username { get; set; }
    }
}
