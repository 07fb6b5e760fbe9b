/*
 * Carries ClockInDeviceId, Pin and DutyCallId strings together with an array of
 * ProofOfPresenceUploadedData entries, and has no behavior.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.Config;

namespace BrivaVan.Models.WebService
{
    public class EmployeePhotoData
    {
        public string ClockInDeviceId { get; set; }
        public string Pin { get; set; }
        public string DutyCallId { get; set; }
        public ProofOfPresenceUploadedData[] ProofOfPresence { get; set; }
    }


}
