/*
 * Reports the proof type, file name and a status code and message for an uploaded proof.
 */
namespace BrivaVan.Models.WebService
{
    public class ProofOfPresenceUploadedData
    {
        public int TypeOfProof { get; set; }
        public string FileName { get; set; }
        public int StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }
}
