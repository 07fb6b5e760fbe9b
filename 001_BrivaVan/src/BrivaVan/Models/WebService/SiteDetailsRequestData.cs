/*
 * Pairs a SIN with a UserAuthToken for a site details lookup.
 */
namespace BrivaVan.Models.WebService
{
    public class SiteDetailsRequestData
    {
        public string SIN;
        public string UserAuthToken;
    }
}
