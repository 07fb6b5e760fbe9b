/*
 * Raises a notification when the nearest scheduled tour for the current duty becomes due.
 * SetScheduleTourNotification acts only while the user is on duty. It first cancels the wait left
 * by an earlier call through a static CancellationTokenSource, then loads available tours for the
 * site card, employee and duty in the punch data. Of the scheduling tours whose pre and post
 * window contains the current UTC time, it takes the one due soonest. If that time is still ahead,
 * it waits until then, plays the notification and shows a translated alert. A cancelled wait is
 * logged and ends quietly.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using Unity;

namespace BrivaVan.Services
{
    public class ScheduleTourOperation : IScheduleTourOperation
    {
        private readonly IAlertService _alertService;
        private readonly ILoggingService _loggingService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IDataService _dataService;
        private readonly ITranslator _translator;
        private readonly ITask _task;
        private readonly IDependencyServiceWrapper _dependencyService;
        /// <summary>
        /// Static so a call on any instance can cancel the wait started by an earlier call on
        /// another instance.
        /// </summary>
        private static CancellationTokenSource tokenSource;

        /// <summary>
        /// Unity uses this constructor; the data service is fetched through the dependency service
        /// wrapper.
        /// </summary>
        [InjectionConstructor]
        public ScheduleTourOperation(IAlertService alertService,
                                     ILoggingService loggingService,
                                     IConfigurationManager configurationManager,
                                     ITranslator translator,
                                     ITask task,
                                     IDependencyServiceWrapper dependencyService)
        {
            _alertService = alertService;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
            _translator = translator;
            _task = task;
            _dependencyService = dependencyService;
            _dataService = _dependencyService.Get<IDataService>();
        }

        public ScheduleTourOperation(IAlertService alertService,
                                     ILoggingService loggingService,
                                     IConfigurationManager configurationManager,
                                     ITranslator translator,
                                     IDataService dataService,
                                     ITask task,
                                     IDependencyServiceWrapper dependencyService)
        {
            _alertService = alertService;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
            _translator = translator;
            _dataService = dataService;
            _task = task;
            _dependencyService = dependencyService;
        }

        public async Task SetScheduleTourNotification()
        {
            try
            {               
                if (_configurationManager.IsStillOnDuty == true)
                {
                    // Cancelling makes an earlier call that is still waiting throw
                    // OperationCanceledException in Delay, so it ends in its catch block without
                    // notifying.
                    if (tokenSource != null && !tokenSource.IsCancellationRequested)
                    {
                        tokenSource?.Cancel();
                    }
                    tokenSource = new CancellationTokenSource();

                    var punchResponseData = _configurationManager.PunchResponseData;
                    // SiteCardId and DutyId are parsed from strings with int.Parse before the
                    // lookup.
                    var availableTours = _dataService.GetAvailableTours(int.Parse(punchResponseData.SiteCardId), punchResponseData.EmployeeId, int.Parse(punchResponseData.DutyId), false);

                    if (availableTours.Any())
                    {
                        // Example: at 09:00 UTC, tours due 09:30 and 09:15 whose windows contain
                        // 09:00 give the 09:15 tour. If a tour due 08:50 were also in its window,
                        // it would be chosen instead and, being past due, no wait would start.
                        var nearestTour = availableTours
                                    .Where(t => t.Scheduling && t.PreTime <= DateTime.UtcNow && DateTime.UtcNow <= t.PostTime)
                                    .OrderBy(t => t.DueTime)
                                    .FirstOrDefault();
                        
                        if (nearestTour != null && DateTime.UtcNow < nearestTour.DueTime)
                        {                       
                            // Example: a tour due 09:15 checked at 09:00 gives a 15-minute wait.
                            var timeInterval = nearestTour.DueTime - DateTime.UtcNow;

                            // The wait uses the current token, so the next call to this method can
                            // cancel it.
                            await _task.Delay(timeInterval, tokenSource.Token);

                            _dependencyService.Get<INotificationPlayer>().PlayNotification();
                            await _alertService.DisplayNotification(_translator.GetValue("ScheduleTourIsDue"));
                        }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                // Cancellation is logged at both trace and debug level and not rethrown.
                _loggingService.Trace("Task has been cancelled: " + e.Message);
                _loggingService.Debug("Task has been cancelled: " + e.Message);
            }
        }
    }
}
