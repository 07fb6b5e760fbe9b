/*
 * Gives a proof type code, a file name and a SasUri.
 */
namespace BrivaVan.Models.WebService
{
    public class ProofOfPresenceRequestData
    {
        public int TypeOfProof { get; set; }
        public string FileName { get; set; }
        public string SasUri { get; set; }
    }
}
