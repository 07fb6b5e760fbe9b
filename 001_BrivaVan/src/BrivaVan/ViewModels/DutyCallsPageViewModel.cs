/*
 * View model for the duty check-call page. A one-second device timer asks ICheckCallUiService for
 * the current check call and copies its due time, text, colours and button state into bound
 * properties; when none is pending, it clears the display, shows an alert and stops. Leaving the
 * page makes the next tick stop the timer, and returning restarts it. The history list holds calls
 * already past their operational time or with an actual time, newest first. It is rebuilt on
 * arrival, after a punch and when HomePageViewModel sends "NeedToUpdateCallList" with true.
 * Tapping the button checks PIN and SIN, punches the current call, then resets the notification
 * timer.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Features;
using BrivaVan.Features.Duty;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BrivaVan.ViewModels
{
    public class DutyCallsPageViewModel : BindableBase, Prism.Navigation.INavigationAware
    {
        private readonly IJsonManager _jsonManager;
        private readonly IAlertService _alertService;
        private readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Captured once in the constructor; the SIN check and the punch use this snapshot, while
        /// InitCheckCallsList reads the configuration manager's current value each time.
        /// </summary>
        private readonly PunchResponseData _punchResponseData;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ICredentials _credentials;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ICheckCallUiService _checkCallUiService;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly ICheckCallPunchWorkflow _checkCallPunchWorkflow;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly ICheckCallNotification _checkCallNotification;
        /// <summary>
        /// Starts true because the timer is started in the constructor.
        /// </summary>
        private bool _isPageActive = true;
        /// <summary>
        /// Set only when a tick stops the timer because the page is inactive, so OnNavigatedTo
        /// restarts the timer in that case and in no other.
        /// </summary>
        private bool _checkCallTimerPaused;
        private bool checkcallDone;
        /// <summary>
        /// Call last reported by the UI service and the one punched on tap; it keeps its last value
        /// when the service reports none.
        /// </summary>
        private CallList _callList;
        private DateTime _nextCheckcall;
        private TimeSpan _dueInTime;
        private string _dueText;
        private string _checkcallButtonColor = "#3cba54";
        private bool _enableCheckcallButton;
        private bool _enableCheckcallVisibility;
        private DelegateCommand<ItemTappedEventArgs> _checkcallButtonTappedCommand;
        private string _checkcallButtonTextColor;
        private List<CallList> _checkCallsList;
        private CallList _selectedCall;

        public DutyCallsPageViewModel(IJsonManager jsonManager, IAlertService alertService, IConfigurationManager configurationManager, IApplicationProperties applicationProperties,
            ICredentials credentials, IActivityIndicatorService activityIndicatorService, ICheckCallUiService checkCallUiService, IFeatureBaseWorkflow featureBaseWorkflow,
            ILoggingService loggingService, ITranslator translator, ICheckCallPunchWorkflow checkCallPunchWorkflow, IXamarinFormsDeviceWrapper device, ICheckCallNotification checkCallNotification)
        {
            _jsonManager = jsonManager;
            _alertService = alertService;
            _configurationManager = configurationManager;
            _applicationProperties = applicationProperties;
            _credentials = credentials;
            _activityIndicatorService = activityIndicatorService;
            _checkCallUiService = checkCallUiService;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _device = device;
            _checkCallPunchWorkflow = checkCallPunchWorkflow;

            _punchResponseData = _configurationManager.PunchResponseData;
            _checkCallNotification = checkCallNotification;
            CheckcallButtonTextColor = _configurationManager.Config.ThemeColours.Main;
            _dueText = _translator.GetValue("CheckCall");

            // The timer keeps running while the callback returns true. It stops when no check call
            // is pending, when an exception occurs or when the page is left; only a stop caused by
            // leaving the page is restarted when the page is shown again.
            _device.StartTimer(TimeSpan.FromSeconds(1), OnCheckCallTimerTick);
        }

        private bool OnCheckCallTimerTick()
        {
            // An inactive page ends the timer on this tick and records the pause.
            if (!_isPageActive)
            {
                _checkCallTimerPaused = true;
                return false;
            }
            try
            {
                // Returning true keeps the timer running for another second.
                return IsCheckCallRequired();
            }
            catch (Exception e)
            {
                _loggingService.Debug("Exception in DutyCallsPageViewModel Populate UI: " + e.Message);
                _loggingService.Trace("There is no check calls to do. Navigating back to Duty Page.");
                return false;
            }
        }

        private void InitCheckCallsList()
        {
            var callList = _configurationManager.PunchResponseData?.DutyCallsReponse?.callList;
            if (callList != null && callList.Any())
            {
                // Example at 10:00 UTC: a 09:00 call with no actual time is included, while an
                // 11:00 call is included only if it has an actual time. The result is ordered by
                // operational time, newest first. A null or empty call list leaves CheckCallsList
                // unchanged.
                CheckCallsList = callList
                    .Where(callItem => callItem.operationalTime < DateTime.UtcNow || callItem.actualTime.HasValue)
                    .OrderByDescending(callItem => callItem.operationalTime)
                    .ToList();
            }
        }

        private bool IsCheckCallRequired()
        {
            CheckCallUiInfo checkCallUiInfo = _checkCallUiService.GetCheckCallUiInfo();
            if (checkCallUiInfo.CallList != null)
            {
                _callList = checkCallUiInfo.CallList;
                PopulateCheckCallUI(checkCallUiInfo);
                return true;
            }
            // With no pending call, the display is cleared: the date becomes DateTime.MinValue,
            // the due time becomes zero, and the button gets a fixed colour value and is disabled.
            NextCheckCall = DateTime.MinValue;
            DueInTime = DateTime.MinValue.TimeOfDay;
            CheckcallButtonColor = "#00FFFFFF";
            EnableCheckcallButton = false;
            // The alert is not awaited; the tick returns false right after, which stops the timer.
            _alertService.DisplayAlertWithTitle(_translator.GetValue("NoCheckCallsToDo"));
            return false;

        }

        private void PopulateCheckCallUI(CheckCallUiInfo checkCallUiInfo = null)
        {
            if (checkCallUiInfo != null)
            {
                // The operational time is converted to local time for display, and Due is read as
                // seconds, for example 90 becomes 00:01:30.
                NextCheckCall = checkCallUiInfo.CallList.operationalTime.ToLocalTime();
                DueInTime = TimeSpan.FromSeconds(checkCallUiInfo.Due);
                DueText = checkCallUiInfo.DueText;
                // Button visibility and enablement both follow the same flag from the UI info.
                EnableCheckcallVisibility = checkCallUiInfo.EnableCheckCallButton;
                EnableCheckcallButton = checkCallUiInfo.EnableCheckCallButton;
                CheckcallButtonColor = checkCallUiInfo.CheckCallButtonColor;
                CheckcallButtonTextColor = checkCallUiInfo.CheckCallButtonTextColor;
                // checkcallDone is updated only when the UI info reports it as modified.
                if (checkCallUiInfo.CheckCallDoneModified)
                {
                    checkcallDone = checkCallUiInfo.CheckCallDone;
                }
            }
        }

        public DateTime NextCheckCall
        {
            get { return _nextCheckcall; }
            set { SetProperty(ref _nextCheckcall, value); }
        }

        public TimeSpan DueInTime
        {
            get { return _dueInTime; }
            set { SetProperty(ref _dueInTime, value); }
        }

        public long Interval { get; set; }

        public string DueText
        {
            get { return _dueText; }
            set { SetProperty(ref _dueText, value); }
        }

        public string CheckcallButtonColor { get { return _checkcallButtonColor; } set { SetProperty(ref _checkcallButtonColor, value); } }

        public bool EnableCheckcallButton
        {
            get { return _enableCheckcallButton; }
            set { SetProperty(ref _enableCheckcallButton, value); }
        }

        public bool EnableCheckcallVisibility
        {
            get { return _enableCheckcallVisibility; }
            set { SetProperty(ref _enableCheckcallVisibility, value); }
        }

        public DelegateCommand<ItemTappedEventArgs> CheckcallButtonTappedCommand
        {
            get
            {
                // Created on first access and cached; it has no CanExecute, so the command itself
                // does not block repeated taps.
                return _checkcallButtonTappedCommand ?? (_checkcallButtonTappedCommand = new DelegateCommand<ItemTappedEventArgs>(CheckCallTapped));
            }

        }

        private async void CheckCallTapped(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Start Check Call Tapped");
            try
            {
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("CheckCall"));
                // The PIN is checked first, so when both the PIN and the SIN are invalid, code 620
                // is returned rather than 610.
                OperationDetail operationDetail = IsSinAndPinIsValid();
                if (!operationDetail.IsError)
                {
                    OperationResult result = await RunNonUiCheckCalllWorkflow();
                    // Not awaited, so the finally block runs while the result alert may still be
                    // showing.
                    _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true, false, true, CallType.CheckCall);
                }
                else
                {
                    await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                }

            }
            catch (Exception e)
            {
                _loggingService.Warn("Exception in Check Call Tapped: " + e.Message);
                _loggingService.Debug("Exception Check Call Tapped: " + e.StackTrace);
                _loggingService.Warn("System offline");
                var error = new OperationDetail(999, e);
                // Unexpected exceptions are shown as code 999, tagged with the check-call request
                // type.
                error.RequestType = RequestType.CheckCall;
                await _alertService.DisplayAlertUsingErrorInfo(error);
            }
            finally
            {
                // Runs on every path: it hides the loading indicator, rebuilds the list so a new
                // actual time appears, and reschedules the check-call notification timer.
                _loggingService.Trace("End Check Call Tapped");
                _activityIndicatorService.ShowLoading(false);
                InitCheckCallsList();
                _checkCallNotification.SetupCheckcallNotificationTimer();
            }
        }

        private OperationDetail IsSinAndPinIsValid()
        {
            bool isPinValid = _credentials.Pin.IsValidPin();
            bool isSinValid = _punchResponseData.Sin.IsValidSin(_configurationManager.Config.SinLength, _configurationManager.Config.DuressCode);
            if (!isPinValid)
            {
                return new OperationDetail(620);
            }

            if (!isSinValid)
            {
                return new OperationDetail(610);
            }
            return new OperationDetail();
        }

        private async Task<OperationResult> RunNonUiCheckCalllWorkflow()
        {
            // The punch runs inside the feature workflow wrapper; ConfigureAwait(false) affects
            // only this method's continuation, while the caller's own await resumes on its
            // captured context.
            return await _featureBaseWorkflow.RunNonUiWorkflow(() => _checkCallPunchWorkflow.PunchCheckCallAsync(_punchResponseData.Sin, _credentials.Pin, _callList)).ConfigureAwait(false);
        }

        /// <summary>
        /// Marks the page inactive so the running timer stops at its next tick, and stops listening
        /// for list updates.
        /// </summary>
        public void OnNavigatedFrom(Prism.Navigation.INavigationParameters parameters)
        {
            UnSubscribeToEvent();
            _isPageActive = false;
        }

        public void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {

            // Restarts the timer only if the timer stopped because the page was left; a timer
            // stopped for no pending call or an exception stays stopped.
            SubscribeToEvent();
            InitCheckCallsList();
            _isPageActive = true;
            if (_checkCallTimerPaused)
            {
                _checkCallTimerPaused = false;
                _device.StartTimer(TimeSpan.FromSeconds(1), OnCheckCallTimerTick);
            }
        }

        private void UnSubscribeToEvent()
        {
            // Removes the subscription made in SubscribeToEvent for the same sender type and
            // message name.
            MessagingCenter.Unsubscribe<HomePageViewModel, bool>(this, "NeedToUpdateCallList");
        }

        private void SubscribeToEvent()
        {
            // The list is rebuilt only when the message payload is true.
            MessagingCenter.Subscribe<HomePageViewModel, bool>(this, "NeedToUpdateCallList", (sender, isCheckCall) =>
            {
                if (isCheckCall)
                {
                    InitCheckCallsList();
                }
            });
        }

        public void OnNavigatingTo(Prism.Navigation.INavigationParameters parameters)
        {
        }

        public string CheckcallButtonTextColor
        {
            get { return _checkcallButtonTextColor; }
            set { SetProperty(ref _checkcallButtonTextColor, value); }
        }

        public List<CallList> CheckCallsList
        {
            get { return _checkCallsList; }
            set { SetProperty(ref _checkCallsList, value); }
        }

        public CallList SelectedCall
        {
            get { return _selectedCall; }
            set { SetProperty(ref _selectedCall, value); }
        }

    }
}
