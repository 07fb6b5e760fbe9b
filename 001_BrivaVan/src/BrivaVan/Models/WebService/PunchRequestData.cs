/*
 * A punch request keyed by PIN that, as an IRequest, exposes its GPS data and casts CallType to a
 * RequestType.
 */
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Models.WebService
{
    public class PunchRequestData : IRequest
    {
        public string DatabaseId;
        public int CallType;
        public string Pin;
        public string Sin;
        public string ClockInDeviceId;

        public GPSData GpsData;

        public GPSData GetGpsData()
        {
            return GpsData;
        }

        /// <summary>
        /// Any integer passes through this cast, including values that match no RequestType member.
        /// </summary>
        public RequestType GetCallType()
        {
            return (RequestType)CallType;
        }
    }
}
