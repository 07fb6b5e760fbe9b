/*
 * An IRequest for a login, carrying ClockInDeviceId and Pin. GetGpsData always returns null, and
 * GetCallType always returns RequestType.BookOn.
 */
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Models.WebService
{
    public class LoginRequestData : IRequest
    {
        public string ClockInDeviceId;
        public string Pin;

        public GPSData GetGpsData()
        {
            return null;
        }

        public RequestType GetCallType()
        {
            return RequestType.BookOn;
        }
    }
}
