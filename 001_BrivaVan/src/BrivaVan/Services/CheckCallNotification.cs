/*
 * Schedules one alert for the next check call and, if the user accepts it, opens the check-call
 * popup. SetupCheckcallNotificationTimer asks CheckCallUiService for the next call, waits until
 * its notification time of day and then hands over to ShowCheckCallDueToast, which shows the alert
 * through IAlertService. A static CancellationTokenSource shared by all instances makes a new
 * setup replace any pending wait, and CancelCheckCallTimer both cancels that wait and clears the
 * instance's _showToast flag, so a wait that already finished shows nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    public class CheckCallNotification : ICheckCallNotification
    {
        readonly IConfigurationManager _configurationManager;
        readonly ICheckCallUiService _checkCallUiService;
        readonly ITask _task;
        readonly ILoggingService _loggingService;
        readonly ITranslator _translator;
        readonly IAlertService _alertService;
        readonly IPopupNavigationWrapper _popupNavigationWrapper;
        /// <summary>
        /// Static, so cancelling from any instance stops the pending delay started by whichever
        /// instance created it.
        /// </summary>
        static CancellationTokenSource tokenSource;

        public CheckCallNotification(IConfigurationManager configurationManager, ICheckCallUiService checkCallUiService, ITask task, ILoggingService loggingService, ITranslator translator, IAlertService alertService, IPopupNavigationWrapper popupNavigationWrapper)
        {
            _configurationManager = configurationManager;
            _checkCallUiService = checkCallUiService;
            _task = task;
            _loggingService = loggingService;
            _alertService = alertService;
            _translator = translator;
            _popupNavigationWrapper = popupNavigationWrapper;
        }
        /// <summary>
        /// async void, so callers cannot await it or see its exceptions; only
        /// OperationCanceledException is caught inside.
        /// </summary>
        public async void SetupCheckcallNotificationTimer()
        {
            try
            {
                // Multi user mode gets no check-call notification at all.
                bool isMultiDutyMode = _configurationManager?.AppUserMode == UserMode.Multi;
                if (isMultiDutyMode)
                {
                    return;
                }

                // Any earlier timer is cancelled before its source is replaced, so only one delay
                // is pending at a time.
                if (tokenSource != null && !tokenSource.IsCancellationRequested)
                {
                    CancelCheckCallTimer();
                }
                tokenSource = new CancellationTokenSource();
                var token = tokenSource.Token;

                var checkCallUiInfo = _checkCallUiService.GetCheckCallUiInfo();
                if (checkCallUiInfo?.CallList != null)
                {
                    var operationDateTime = checkCallUiInfo.CallList.operationalTime.ToLocalTime();
                    if (_configurationManager?.PunchResponseData != null)
                    {
                        // With punch data, the alert fires at operationalTime only when
                        // hasDisplayActualForCheckCalls is set and at preTime otherwise; without
                        // punch data operationalTime is used.
                        operationDateTime = _configurationManager.PunchResponseData.hasDisplayActualForCheckCalls 
                                ? checkCallUiInfo.CallList.operationalTime.ToLocalTime() 
                                : checkCallUiInfo.CallList.preTime.ToLocalTime();
                    }
                    
                    var checkCallDueTime = checkCallUiInfo.CallList.postTime.ToLocalTime();
                    // Only the time of day is kept, so the calculation assumes the call falls on
                    // today's date. Example: notify at 14:30:00, due at 15:00:00, now 14:00:00
                    // gives a 30-minute delay and a 60-minute toast duration, the latter measured
                    // from now.
                    var operationTime = new TimeSpan(operationDateTime.Hour, operationDateTime.Minute, operationDateTime.Second);
                    var checkCallDueTimeSpan = new TimeSpan(checkCallDueTime.Hour, checkCallDueTime.Minute, checkCallDueTime.Second);

                    var now = DateTime.Now;
                    var notificationDelay = operationTime - now.TimeOfDay;
                    var toastDuration = checkCallDueTimeSpan - now.TimeOfDay;
                    // A notification time already past today means nothing is scheduled.
                    if (notificationDelay < TimeSpan.Zero)
                    {
                        return;
                    }

                    _showToast = true;
                    
                    // Continues on the captured context, so the alert and popup that follow run on
                    // the context that started the timer.
                    await _task.Delay(notificationDelay, token).ConfigureAwait(true);

                    await ShowCheckCallDueToast(toastDuration, checkCallUiInfo.CallList);
                }
            }
            catch (OperationCanceledException eTaskCanceled)
            {
                _loggingService.Warn("SetUpCheckCallToastTimer=>: " + eTaskCanceled.Message);
                _loggingService.Debug("SetUpCheckCallToastTimer=>: " + eTaskCanceled.StackTrace);

            }
        }
        /// <summary>
        /// Per instance, unlike the static token source.
        /// </summary>
        private bool _showToast { get; set; }
        public void CancelCheckCallTimer()
        {
            _showToast = false;
            tokenSource?.Cancel();
        }

        async Task ShowCheckCallDueToast(TimeSpan duration, CallList callList)
        {
            try
            {
                // Covers a cancel that arrives after the delay has completed but before the alert
                // is shown.
                if (!_showToast)
                {
                    return;
                }

                var isResultOK = await _alertService.DisplayCheckCallNotification(_translator.GetValue("CheckCallDue"), duration);
                // A true result from the alert opens the check-call popup for this call list.
                if (isResultOK)
                {
                    await _popupNavigationWrapper.PushAsync(RequestType.CheckCall, callList);
                }
            }
            catch (OperationCanceledException eTaskCanceled)
            {
                _loggingService.Warn("ShowCheckCallDueToast=>: " + eTaskCanceled.Message);
                _loggingService.Debug("ShowCheckCallDueToast=>: " + eTaskCanceled.StackTrace);
            }
        }
    }
}
