/*
 * Collects the data a punch returns: site card address and contact fields, duty ids, feature
 * flags, requested proofs of presence, Zumero credentials and duty calls. GetOperationDetail
 * copies only the code and message from Response, so no other member here affects the result, and
 * Response must be set first.
 */
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class PunchResponseData : IResponse
    {
        public Response Response { get; set; }

        public string SiteCardId { get; set; }

        /// <summary>
        /// Each entry names a proof type, a file name and a SasUri. Unlike most members here, this
        /// is a field rather than a property.
        /// </summary>
        public ProofOfPresenceRequestData[] RequestedProofOfPresence;

        public string DutyId { get; set; }
        public string DutyCallId { get; set; }
        /// <summary>
        /// These has-prefixed flags are plain booleans and stay false until set.
        /// </summary>
        public bool hasServiceDeliveryLicence { get; set; }
        public bool hasIdCardPhotoBookOn { get; set; }
        public bool hasEmployeePhotoBookOn { get; set; }
        public bool hasDisplayActualForCheckCalls { get; set; }

        public string ProofOfPresenceToken { get; set; }
        public string SiteName { get; set; }
        public string Sin { get; set; }
        public string SiteCardAddress1 { get; set; }
        public string SiteCardAddress2 { get; set; }
        public string SiteCardCity { get; set; }
        public string SiteCardZipCode { get; set; }
        public string SiteCardTel { get; set; }
        public string SiteInstructions { get; set; }
        public string CustomerName { get; set; }
        public int EmployeeId { get; set; }
        public ZumeroCredentials ZumeroCredentials { get; set; }
        /// <summary>
        /// Wraps the call list for the duty that DutyId and DutyCallId identify.
        /// </summary>
        public DutyCallsReponse DutyCallsReponse { get; set; }
        public bool AllowCallsOutsideTimeWindow { get; set; }
        /// <summary>
        /// This is a plain integer, and this type does not state its unit.
        /// </summary>
        public int SiteGPSGeofenceDistance { get; set; }
        public int oPayLevelId { get; set; }

        public OperationDetail GetOperationDetail()
        {
            return new OperationDetail(Response.Code, Response.Message);
        }
    }
}
