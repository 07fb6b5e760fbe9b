/*
 * Records heartbeat rows with the device location at a configured interval while the user is on
 * duty, and starts a background sync after each row is saved. RecordHeartbeat starts the cycle. It
 * waits until one interval after the current duty's latest heartbeat, saves one row at once, then
 * starts a device timer whose callback saves a row on each tick until CanEnableHeartbeat fails.
 * The started flag, its lock and the interval are static, so all instances share one cycle state.
 * CanEnableHeartbeat sets the interval as a side effect.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.Services.HeartbeatService
{
    public class HeartbeatOperation : IHeartbeatOperation
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IDataService _dataService;
        private readonly IDependencyServiceWrapper _dependencyService;
        private readonly ILoggingService _loggingService;
        private readonly ILocationProvider _locationProvider;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ISyncService _syncService;

        /// <summary>
        /// Shared by all instances; guards the started flag through TimerHasStarted.
        /// </summary>
        private static readonly object _heartBeatLock = new object();

        private static bool _timerHasStarted = false;
        /// <summary>
        /// Set by CanEnableHeartbeat from the configured minutes, and read by SetNextDutySection
        /// and the timer start.
        /// </summary>
        private static TimeSpan heartbeatOccurence;


        // because there are times heartbeat is being
        // enabled while the timer tick is still running
        // which could trigger multiple saving of heartbeat
        // hence, TimerHasStarted is use to determine
        // when to start the timer
        private bool TimerHasStarted
        {
            get
            {
                lock (_heartBeatLock)
                {
                    return _timerHasStarted;
                }
            }
            set
            {
                lock (_heartBeatLock)
                {
                    _timerHasStarted = value;
                }
            }
        }

        public HeartbeatOperation(IConfigurationManager configurationManager, IXamarinFormsDeviceWrapper device,
            IDependencyServiceWrapper dependencyService, ILoggingService loggingService,
            ILocationProvider locationProvider,
            IApplicationProperties applicationProperties,
            ISyncService syncService)
        {
            _dependencyService = dependencyService;
            _configurationManager = configurationManager;
            _device = device;
            _loggingService = loggingService;
            _locationProvider = locationProvider;
            _applicationProperties = applicationProperties;
            _syncService = syncService;
            _dataService = _dependencyService.Get<IDataService>();
        }

        public async Task RecordHeartbeat()
        {
            try
            {
                // CanEnableHeartbeat runs in this condition before the interval is used, so
                // heartbeatOccurence is set before the wait and the timer start below. The flag is
                // raised before the first await, so a later call made while this one awaits finds
                // it set.
                if (!_timerHasStarted && CanEnableHeartbeat())
                {
                    _timerHasStarted = true;

                    var dutyId = int.Parse(_configurationManager.PunchResponseData.DutyId);
                    var latestHeartbeat = _dataService.GetLatestHeartbeat(dutyId);

                    // Delays so the first new row falls one interval after the last saved one
                    // instead of immediately.
                    await SetNextDutySection(latestHeartbeat, dutyId);

                    // SaveHeartbeatToDatabase is async void and not awaited, so the timer starts
                    // before this first row is written.
                    SaveHeartbeatToDatabase();// save right away

                    // Returning true keeps the timer repeating. Returning false stops it and
                    // clears the flag so a later RecordHeartbeat can start a new cycle.
                    _device.StartTimer(heartbeatOccurence, () => {
                        if (CanEnableHeartbeat())
                        {
                            SaveHeartbeatToDatabase();
                            return true;
                        }
                        else
                        {
                            _timerHasStarted = false;
                            return false;
                        }
                    });
                }
            }
            catch (OperationCanceledException exception)
            {
                // Clearing the flag on failure lets the next RecordHeartbeat call try again.
                _timerHasStarted = false;
                _loggingService.Warn($"RecordHeartbeat=>: {exception.Message}");
                _loggingService.Debug($"RecordHeartbeat=>: {exception.StackTrace}");
            }
            catch (Exception exception)
            {
                _timerHasStarted = false;
                _loggingService.Warn($"Problem inserting heartbeat record=>: {exception.Message}");
                _loggingService.Debug($"Problem inserting heartbeat record=>: {exception.StackTrace}");
            }
        }

        private async Task SetNextDutySection(ServiceDelivery_Heartbeat latestHeartbeat, int currentDutyId)
        {
            try
            {
                // wait only if a heartbeat record of the current duty is returned
                if (latestHeartbeat == null || latestHeartbeat.DutyId != currentDutyId)
                    return;

                // Example: last row at 10:00 with a 5-minute interval and now 10:02 gives a
                // 3-minute wait; at 10:06 the delay is negative and no wait happens.
                var nextLoggingDateTime = latestHeartbeat.LastUpdated.Add(heartbeatOccurence);

                var delay = nextLoggingDateTime - DateTime.UtcNow;
                if (delay > TimeSpan.Zero)
                {
                    await Task.Delay(delay);
                }
            }
            catch (OperationCanceledException exception)
            {
                _loggingService.Warn($"SetNextDutySection=>: {exception.Message}");
                _loggingService.Debug($"SetNextDutySection=>: {exception.StackTrace}");
                throw;
            }
        }

        private bool CanEnableHeartbeat()
        {
            if(!_configurationManager.IsStillOnDuty)
            {
                return false;
            }

            var heartbeatInfo = _dataService.GetHeartbeatInfo();
            // A missing record, a disabled flag, or a null or zero occurrence disables heartbeats.
            // Otherwise the occurrence is treated as minutes, e.g. 15 gives a 15-minute interval.
            if (heartbeatInfo != null && heartbeatInfo.Heartbeat && heartbeatInfo.HeartbeatOccurrence != null && heartbeatInfo.HeartbeatOccurrence != 0)
            {
                heartbeatOccurence = new TimeSpan(0, heartbeatInfo.HeartbeatOccurrence.Value, 0);
                return true;
            }

            return false;
        }

        private async Task<ServiceDelivery_Heartbeat> CreateHeartbeatLog()
        {
            try
            {
                // Without a duty id no row is built and null is returned, which
                // SaveHeartbeatToDatabase treats as nothing to save.
                if (_configurationManager?.PunchResponseData?.DutyId != null)
                {
                    bool isSuccessLocather = false;
                    var (locationResult, locatorResult) = await _locationProvider.GetLocationAsync(30);
                    // isSuccessLocather is set when the locator reports an error, and then both
                    // coordinates are left null instead of using the location result.
                    if (locatorResult.IsError)
                    {
                        isSuccessLocather = true;
                    }

                    var appTime = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
                    return new ServiceDelivery_Heartbeat
                    {
                        LastUpdated = appTime,
                        GPSLatitude = !isSuccessLocather ? (decimal?)locationResult.Lat : null,
                        GPSLongitude = !isSuccessLocather ? (decimal?)locationResult.Lng : null,
                        DutyId = int.Parse(_configurationManager.PunchResponseData.DutyId)
                    };
                }
            }
            catch (OperationCanceledException exception)
            {
                _loggingService.Warn($"CreateHeartbeatLog=>: {exception.Message}");
                _loggingService.Debug($"CreateHeartbeatLog=>: {exception.StackTrace}");
                throw;
            }
            return null;
        }

         /// <summary>
         /// Async void: exceptions are logged here and do not reach RecordHeartbeat or the timer
         /// callback.
         /// </summary>
         private async void SaveHeartbeatToDatabase()
         {
             // Each saved row triggers a background sync; a null log from CreateHeartbeatLog skips
             // both the insert and the sync.
             try
             {
                var heartbeatLog = await CreateHeartbeatLog();
                if (heartbeatLog != null)
                {
                    _dataService.Insert(heartbeatLog, false);
                    _syncService.StartBackgroundSync(_configurationManager, false);
                }
            }
            catch (OperationCanceledException exception)
            {
                _loggingService.Warn($"SaveHeartbeatToDatabase=>: {exception.Message}");
                _loggingService.Debug($"SaveHeartbeatToDatabase=>: {exception.StackTrace}");
            }
            catch (Exception exception)
            {
                _loggingService.Warn($"Problem with inserting heartbeat record=>: {exception.Message}");
                _loggingService.Debug($"Problem with inserting heartbeat record=>: {exception.StackTrace}");
            }
        }
    }
}
