using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Features.Duty
{
    /// <summary>
    /// Builds the body of a login or punch: a login carries the device and PIN only; a punch adds
    /// the company, call type, SIN and the device's position, and carries a scanned badge (NFC or
    /// QR) in place of the PIN.
    /// </summary>
    public class PunchRequestGenerator : IPunchRequestGenerator
    {
        private readonly IApplicationProperties _applicationProperties;
        private readonly ICredentials _credentials;
        private readonly ILocationProvider _locationProvider;

        public PunchRequestGenerator(IApplicationProperties applicationProperties, ICredentials credentials, ILocationProvider locationProvider)
        {
            _applicationProperties = applicationProperties;
            _credentials = credentials;
            _locationProvider = locationProvider;
        }

        /// <summary>
        /// With isNFCScan the pin argument is the scanned badge. A punch fails with the location
        /// error when no position can be had.
        /// </summary>
        public async Task<(IRequest requestData, OperationDetail operationDetail)> CreatePunchRequestDataAsync(string sin, string pin, RequestType requestType, bool isLogin = false, bool isNFCScan = false)
        {
            var clockInDeviceId = _applicationProperties.GetDeviceId();
            if (isLogin)
            {
                return (new LoginRequestData { ClockInDeviceId = clockInDeviceId, Pin = pin }, new OperationDetail());
            }

            var (gpsData, locationDetail) = await _locationProvider.GetLocationAsync().ConfigureAwait(false);
            if (locationDetail.IsError)
            {
                return (null, locationDetail);
            }

            if (isNFCScan)
            {
                return (new PunchRFIDRequestdata
                {
                    RFID = pin,
                    DatabaseId = _credentials.ObnedorCode,
                    CallType = (int)requestType,
                    Sin = sin,
                    ClockInDeviceId = clockInDeviceId,
                    GpsData = gpsData
                }, locationDetail);
            }

            return (new PunchRequestData
            {
                DatabaseId = _credentials.ObnedorCode,
                CallType = (int)requestType,
                Pin = pin,
                Sin = sin,
                ClockInDeviceId = clockInDeviceId,
                GpsData = gpsData
            }, locationDetail);
        }
    }
}
