/*
 * Gets the device position through the cross-platform geolocator plugin and returns it as GPS data
 * with an operation detail that carries an error code instead of an exception. GetLocationAsync
 * first rejects rooted devices, and Android devices with mock locations enabled. It then either
 * takes the OS's last known fix or waits a given number of seconds for a fresh one. Both paths
 * check permission, the location service and mock location, and throw any failed check as an
 * exception whose message is the numeric code, which GetLocationAsync parses back. Both paths also
 * (re)start background listening with an interval read from application properties. ShowOnTheMap
 * opens the platform map app for an address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Utilities;

namespace BrivaVan.Services.LocationService
{
    public class LocationProvider : ILocationProvider
    {
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly ILoggingService _loggingService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IPermissions _permission;
        private readonly IDeviceInfo _deviceInfo;

        /// <summary>
        /// Static, so every instance shares the interval last used for listening.
        /// StartListeningLocation compares it with the configured GpsCaptureTimer to decide whether
        /// to restart listening. It starts at 30, the same default the timer setting uses.
        /// </summary>
        private static int _previousListeningSeconds = 30;
        /// <summary>
        /// Written by PositionChanged each time the listener reports a non-null position.
        /// </summary>
        private Position _latestPosition;

        public LocationProvider(IOperatingSystemMethods operatingSystemMethods, ILoggingService loggingService,
                                IApplicationProperties applicationProperties, IPermissions permission, 
                                IXamarinFormsDeviceWrapper device, IDeviceInfo deviceInfo)
        {
            _operatingSystemMethods = operatingSystemMethods;
            _loggingService = loggingService;
            _applicationProperties = applicationProperties;
            _device = device;
            _permission = permission;
            _deviceInfo = deviceInfo;
        }

        //If the seconds = 30, return the cached location from the device os
        //returns the latest location from geolocator
        public async Task<(GPSData gpsData, OperationDetail operationDetail)> GetLocationAsync(int seconds = 30)
        {
            // Stays null on every error path, so callers get null GPS data whenever ErrorCode is
            // set.
            GPSData gpsData = null;
            var operationDetail = new OperationDetail();
            // A nonzero code means the device failed the root or mock-location check, and the
            // location is then not read at all.
            var validationMockLocation = IsValidDevice();
            if (validationMockLocation != 0)
            {
                operationDetail.ErrorCode = validationMockLocation;
                return new ValueTuple<GPSData, OperationDetail>(gpsData, operationDetail);
            }

            try
            {    
                Position position = new Position();

                // 30 is also the default argument, so a call without a value takes the cached last
                // known location. Any other value, e.g. 10, waits up to 10 seconds for a new fix
                // through GetPositionAsync.
                if (seconds == 30)
                    position = await GetLastLocation();
                else
                    position = await GetPositionAsync(seconds);

                // If no position came back, reading Latitude throws, and the general catch below
                // turns that into GpsTimedOut.
                gpsData = new GPSData
                {
                    Lat = position.Latitude,
                    Lng = position.Longitude,
                    LocationAge = 100
                };                
            }
            catch (OperationCanceledException ex)
            {
                operationDetail.ErrorCode = (int)ErrorCodes.GpsTimedOut;
                operationDetail.Exception = ex;
                _loggingService.Warn($"Operation canceled exception getting location : {ex.Message}");
            }
            catch (Exception ex)
            {
                // Failed validation is thrown by GetLastLocation and GetPositionAsync as an
                // Exception whose message is the error code, so a message that parses as an
                // integer becomes that code. Any other message, such as one from a null reference,
                // falls back to GpsTimedOut.
                if (int.TryParse(ex.Message, out int errorCodeEx))
                {
                    operationDetail.ErrorCode = errorCodeEx;
                }
                else
                {
                    operationDetail.ErrorCode = (int)ErrorCodes.GpsTimedOut;
                }
                operationDetail.ErrorMsg = ex.Message;
                operationDetail.Exception = ex;
                _loggingService.Warn($"Exception getting location : {ex.Message}");
                _loggingService.Debug($"Exception getting location : {ex.StackTrace}");
            }
            return new ValueTuple<GPSData, OperationDetail>(gpsData, operationDetail);
        }

        /// <summary>
        /// Checks run in a fixed order: permission, then location service enabled, then mock
        /// location. The first failure's code is returned, so a device with no permission and GPS
        /// off reports GpsNotFound. Cancellation is logged and rethrown; other exceptions pass up
        /// uncaught.
        /// </summary>
        public async Task<OperationDetail> ValidateLocationStatus(IGeolocator locator)
        {
            try
            {
                // This may show the system permission prompt through GeoLocationPermissions.
                if(!await IsLocationPermissionOn(locator))
                    return new OperationDetail((int)ErrorCodes.GpsNotFound);

                if (!IsLocationServiceOn(locator))
                    return new OperationDetail((int)ErrorCodes.GpsIsDisabled);

                if (_operatingSystemMethods.IsMockLocationOn())
                {
                    _loggingService.Info("Mock Location Is On");
                    return new OperationDetail((int)ErrorCodes.MockLocation);
                }
                return new OperationDetail();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Geo Location Permissions operation canceled Exception: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Restarts listening only when the locator is idle or the GpsCaptureTimer setting (default
        /// 30 seconds) differs from the interval last used. For example, changing the setting from
        /// 30 to 60 stops the current listener and starts one every 60 seconds with a minimum
        /// distance of 100. Being async void, it returns to the caller before listening has
        /// started.
        /// </summary>
        public async void StartListeningLocation(IGeolocator locator)
        {
            int capturingTimer = (int)_applicationProperties.GetValueForKeyWithDefault("GpsCaptureTimer", 30, true);
            if (!locator.IsListening || _previousListeningSeconds != capturingTimer)
            {
                _previousListeningSeconds = capturingTimer;
                if (CrossGeolocator.Current.IsListening)
                {
                    await locator.StopListeningAsync();
                }
                
                await locator.StartListeningAsync(TimeSpan.FromSeconds(_previousListeningSeconds), 100, false);
                locator.PositionChanged += PositionChanged;
            }
        }

        public void StopListeningLocation(IGeolocator locator)
        {
            if (locator.IsListening)
            {
                locator.StopListeningAsync();
            }
        }

        /// <summary>
        /// Ignores events without a position, so _latestPosition keeps its previous value.
        /// </summary>
        private void PositionChanged(object sender, PositionEventArgs e)
        {
            if (e?.Position != null)
            {
                _latestPosition = e.Position;
            }
        }

        /// <summary>
        /// Sets the desired accuracy from GPSAccuracyRange (default 25) and validates the location
        /// status. It then makes sure background listening is running and returns the OS's last
        /// known location without waiting for a new fix.
        /// </summary>
        private async Task<Position> GetLastLocation()
        {
            Position position = null;
            try
            {
                IGeolocator locator = CrossGeolocator.Current;
                // The accuracy is set on the shared CrossGeolocator instance, so it also applies
                // to the listening started below.
                locator.DesiredAccuracy = (int)_applicationProperties.GetValueForKeyWithDefault("GPSAccuracyRange", 25, false);

                var locationValidationResult = await ValidateLocationStatus(locator);
                if (locationValidationResult.IsError)
                {
                    throw new Exception(locationValidationResult.ErrorCode.ToString());
                }

                StartListeningLocation(locator);

                position = await locator.GetLastKnownLocationAsync();

            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Geo Location Permissions operation canceled Exception: {ex.Message}");
                throw;
            }
            return position;
        }

        //Checking if gps is enabled
        private bool IsLocationServiceOn(IGeolocator locator)
        {
            return locator.IsGeolocationEnabled;
        }

        /// <summary>
        /// Returns true only for Granted; any other status, such as Denied or Unknown, counts as
        /// off.
        /// </summary>
        private async Task<bool> IsLocationPermissionOn(IGeolocator locator)
        {
            try
            {
                PermissionStatus status = await GeoLocationPermissions(locator);
                return status == PermissionStatus.Granted;
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Geo Location Permissions operation canceled Exception: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Uses the same accuracy and validation as GetLastLocation, restarts listening, and then
        /// waits up to the given seconds for a fresh position. OperationCanceledException is
        /// rethrown unchanged, and GetLocationAsync reports it as GpsTimedOut.
        /// </summary>
        private async Task<Position> GetPositionAsync(int seconds)
        {
            Position position = null;

            try
            {
                IGeolocator locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = (int)_applicationProperties.GetValueForKeyWithDefault("GPSAccuracyRange", 25, false);

                //validate locator settings
                var locationValidationResult = await ValidateLocationStatus(locator);

                if (locationValidationResult.IsError)
                {
                    throw new Exception(locationValidationResult.ErrorCode.ToString());
                }

                StopListeningLocation(locator);
                StartListeningLocation(locator);

                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(seconds));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            return position;
        }

        private bool HasGeoLocationEnabled(IGeolocator locator)
        {
            return locator.IsGeolocationEnabled;
        }

        /// <summary>
        /// Returns the checked status as it is when already Granted; otherwise it asks the user.
        /// The Location entry of the response replaces the status, and when the response has no
        /// such entry the checked status is kept.
        /// </summary>
        private async Task<PermissionStatus> GeoLocationPermissions(IGeolocator locator)
        {
            PermissionStatus status = await _permission.CheckPermissionStatusAsync(Permission.Location);
            try
            {
                if (status != PermissionStatus.Granted)
                {
                    Dictionary<Permission, PermissionStatus> response = null;

                    if(_device.RuntimePlatform == _device.iOS)
                    {
                        // On iOS, HasSystemDialogDisplay is saved as true before any request is
                        // made, and iOS 14 and later go through RequestAsync_FixediOS14.
                        _applicationProperties.SaveProperty("HasSystemDialogDisplay", true, true);
                        if (_deviceInfo.GetSystemVersion().IsIOS14Plus())
                        {
                            response = await RequestAsync_FixediOS14();
                        }
                        else
                        {
                            response = await _permission.RequestPermissionsAsync(Permission.Location);
                        }
                    }
                    else
                    {
                        response = await _permission.RequestPermissionsAsync(Permission.Location);
                    }

                    if (response.ContainsKey(Permission.Location))
                    {
                        status = response[Permission.Location];
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Geo Location Permissions operation canceled Exception: {ex.Message}");
                throw;
            }
            
            return status;
        }       

        /// <summary>
        /// Starts the permission request, then checks the status every 50 ms until it is no longer
        /// Unknown. It returns that status in the same dictionary shape RequestPermissionsAsync
        /// gives, so GeoLocationPermissions handles both paths alike. While the status stays
        /// Unknown, the loop keeps polling.
        /// </summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestAsync_FixediOS14()
        {
            _permission.RequestPermissionsAsync(Permission.Location);

            while (await _permission.CheckPermissionStatusAsync(Permission.Location) == PermissionStatus.Unknown)
            {
                await Task.Delay(50);
            }

            var status = await _permission.CheckPermissionStatusAsync(Permission.Location);
           
            var results = new Dictionary<Permission, PermissionStatus>
            {
                { Permission.Location, status }
            };
            return results;
        }

        //Is Android the device is rooted or GPS Mock is On
        //or is iOS the device is rooted
        private int IsValidDevice()
        {
            // Returns 0 when the device passes. On Android it returns RootDevice when mock
            // locations are enabled or the device is rooted; on iOS only when rooted. Every other
            // platform passes.
            int errorCode = 0;
            if (_device.RuntimePlatform == _device.Android)
            {
                bool isMockLocationEnabled = _operatingSystemMethods.IsMockLocationEnabled();
                bool isRootedDevice = _operatingSystemMethods.IsDeviceRooted();
                if (isMockLocationEnabled || isRootedDevice)
                {
                    errorCode = (int)ErrorCodes.RootDevice;
                }
            }
            else if(_device.RuntimePlatform == _device.iOS)
            {
                bool isRootedDevice = _operatingSystemMethods.IsDeviceRooted();
                if (isRootedDevice)
                {
                    errorCode = (int)ErrorCodes.RootDevice;
                }
            }

            return errorCode;
        }

        /// <summary>
        /// The iOS and Android web queries use WebUtility.UrlEncode, while the UWP bingmaps scheme
        /// uses Uri.EscapeDataString. For example, "1 Main St" becomes q=1+Main+St for the web
        /// links and where=1%20Main%20St for Bing. Unlisted platforms open nothing.
        /// </summary>
        public void ShowOnTheMap(string address)
        {
            var encodedAddress = WebUtility.UrlEncode(address);

            switch (_device.RuntimePlatform)
            {
                case "iOS":
                    var queryAppleMaps = $"http://maps.apple.com/?q={encodedAddress}";
                    _device.OpenUri(new Uri(queryAppleMaps));
                    break;
                case "UWP":
                    var queryBingMaps = $"bingmaps:?where={Uri.EscapeDataString(address)}";
                    _device.OpenUri(new Uri(queryBingMaps));
                    break;
                case "Android":
                    var queryGoogleMaps = $"http://maps.google.com/?q={encodedAddress}";
                    _device.OpenUri(new Uri(queryGoogleMaps));
                    break;
                default:
                    break;
            }
        }      
    }
}
