/*
 * A punch request that carries an RFID string in place of a PIN and, as an IRequest, exposes its
 * GPS data and call type.
 */
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Models.WebService
{
    public class PunchRFIDRequestdata : IRequest
    {
        public string RFID;
        public string DatabaseId;
        public int CallType;
        public string Sin;
        public string ClockInDeviceId;

        public GPSData GpsData;

        public GPSData GetGpsData()
        {
            return GpsData;
        }

        /// <summary>
        /// The cast does no range check, so an undefined integer gives a RequestType with no named
        /// member.
        /// </summary>
        public RequestType GetCallType()
        {
            return (RequestType)CallType;
        }
    }
}
