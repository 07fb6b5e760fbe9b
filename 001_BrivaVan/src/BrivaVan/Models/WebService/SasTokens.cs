/*
 * Holds a PhotoToken string and a VideoTaken string.
 */
namespace BrivaVan.Models.WebService
{
    public class SasTokens
    {
        public string PhotoToken { get; set; }
        public string VideoTaken { get; set; }
    }
}
