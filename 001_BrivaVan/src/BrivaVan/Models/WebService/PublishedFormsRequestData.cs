/*
 * Sends ClockinId with PublishedGuids and SumbissionGuids, each as one string.
 */
namespace BrivaVan.Models.WebService
{
    public class PublishedFormsRequestData
    {
        public string ClockinId;
        public string PublishedGuids;
        public string SumbissionGuids;
    }
}
