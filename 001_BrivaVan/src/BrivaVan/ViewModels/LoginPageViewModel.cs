/*
 * Drives the PIN login screen. LoginCommand runs ExecuteLoginWorkflow, which checks the app lock
 * and the PIN and pads a short PIN. AuthenticateUserLoginAttempt then either rejects a mismatched
 * PIN in Single mode or books the user on through the duty punch workflow. A successful result
 * goes to LogUserIntoApp, which stores the PIN, updates the saved login flags, refreshes the
 * employee portal config in Single mode and navigates home carrying the result. Every command uses
 * AlreadyHandlingTap as its CanExecute guard, while _tapped separately blocks a second login until
 * the first one finishes.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrivaVan.CustomControls;
using BrivaVan.Features.EmployeePortal;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public partial class LoginPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IAppLockService _appLockService;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly IDutyPunchWorkflow _dutyPunchWorkflow;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IEmployeePortalWorkflow _employeePortalWorkflow;
        private string _title;
        /// <summary>
        /// Set by UserInputIsValid once the input passes, and cleared in the finally block of
        /// ExecuteLoginWorkflow. While it is true, any further login attempt is rejected with the
        /// 605 alert.
        /// </summary>
        private bool _tapped;
        /// <summary>
        /// Backing field for the shared busy flag. Every DelegateCommand here observes
        /// AlreadyHandlingTap, so the change notification from SetProperty makes all of them
        /// re-evaluate CanExecute together.
        /// </summary>
        private bool _alreadyHandlingTap;
        private DelegateCommand _displayToolBarPickerCommand;
        /// <summary>
        /// Assigned from outside this class. DisplayToolbarPicker calls Focus on it, so it has to
        /// be set before DisplayToolBarPickerCommand runs.
        /// </summary>
        public ToolbarPickeriOS toolBarPickeriOS;
        private List<ToolbarItem> _toolBarItems;
        private DelegateCommand _navigateToAboutPageCommand;
        private string _pin;
        private Color _pinTextColor, _pinPlaceHolderColor;
        private UserMode _appUserMode;
        private DelegateCommand _textChangedCommand;
        private DelegateCommand _loginCommand;

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// True only on iOS, as reported by the injected device wrapper; AboutIsVisible returns the
        /// opposite.
        /// </summary>
        public bool MoreButtonVisible
        {
            get
            {
                if (_device.RuntimePlatform != _device.iOS)
                {
                    return false;
                }

                return true;
            }
        }

        public DelegateCommand DisplayToolBarPickerCommand
        {
            get { return _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand(DisplayToolbarPicker, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// The Focus call is queued onto the main thread, and the flag is cleared straight after
        /// queueing without waiting for that call to run.
        /// </summary>
        private void DisplayToolbarPicker()
        {
            AlreadyHandlingTap = true;

            _device.BeginInvokeOnMainThread(() =>
            {
                toolBarPickeriOS.Focus();
            });

            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Builds a one-item toolbar list. Its About entry reuses NavigateToAboutPageCommand, so it
        /// is disabled by the same busy flag. The label is the unescaped icon glyph, a space and
        /// the translated text.
        /// </summary>
        private void SetupToolBarItemsForiOS()
        {
            var aboutToolBarItem = new ToolbarItem
            {
                Command = NavigateToAboutPageCommand,
                Text = Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " " + _translator.GetValue("About"),
                Priority = 1
            };
            var toolBarItemsList = new List<ToolbarItem> { aboutToolBarItem };

            ToolBarItems = new List<ToolbarItem>(toolBarItemsList);
        }

        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems;
            set => SetProperty(ref _toolBarItems, value);
        }

        /// <summary>
        /// Uses the same glyph and translation as the toolbar item, joined with " ... " instead of
        /// a single space.
        /// </summary>
        public string AboutText => Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " ... " + _translator.GetValue("About");

        /// <summary>
        /// Reads the static Device class rather than the injected wrapper. Returns false on iOS and
        /// true on every other platform.
        /// </summary>
        public bool AboutIsVisible
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public DelegateCommand NavigateToAboutPageCommand
        {
            get { return _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// A command handler, hence async void. The flag stays set until navigation completes, so
        /// every command stays disabled in the meantime.
        /// </summary>
        private async void NavigateToAboutPage()
        {
            AlreadyHandlingTap = true;
            await _navigationService.NavigateAsync("AboutPage");
            AlreadyHandlingTap = false;
        }
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        #region --- Entry Properties ---

        public Color PinTextColor
        {
            get => _pinTextColor;
            set => SetProperty(ref _pinTextColor, value);
        }

        public Color PinPlaceHolderColor
        {
            get => _pinPlaceHolderColor;
            set => SetProperty(ref _pinPlaceHolderColor, value);
        }

        #endregion

        public string Pin
        {
            get => _pin;
            set => SetProperty(ref _pin, value);
        }

        public UserMode AppUserMode
        {
            get => _appUserMode;
            set => SetProperty(ref _appUserMode, value);
        }


        /// <summary>
        /// Combines the OS-reported app version with the backend version saved under
        /// "BackendVersion". If nothing is saved, or IsAppVersionGreaterThan returns 0, only the
        /// app version is shown. Otherwise both appear: for example app "3.2" and backend "3.4"
        /// give "3.2   :    3.4".
        /// </summary>
        public string BuildVersion
        {
            get
            {
                string appBuildVersion = _operatingSystemMethods.GetVersionName();
                string backendVersion = (string)_applicationProperties.GetValueForKeyWithDefault(key: "BackendVersion", defaultValue: string.Empty);
                if((backendVersion == string.Empty) || (BrivaVan.Utilities.Extensions.IsAppVersionGreaterThan(appBuildVersion, backendVersion) == 0))
                {
                    return appBuildVersion;
                }
                else
                {
                    return appBuildVersion + "   :    " + backendVersion;
                }
                
            }
        }

        public DelegateCommand TextChangedCommand
        {
            get { return _textChangedCommand ?? (_textChangedCommand = new DelegateCommand(ResetTextColors, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        public DelegateCommand LoginCommand
        {
            get { return _loginCommand ?? (_loginCommand = new DelegateCommand(Login, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// Keeps the busy flag set across the whole awaited workflow, so no command can fire while
        /// a login is running.
        /// </summary>
        private async void Login()
        {
            AlreadyHandlingTap = true;
            await ExecuteLoginWorkflow();
            AlreadyHandlingTap = false;
        }

        private async Task ExecuteLoginWorkflow()
        {
            try
            {
                _loggingService.Debug("Login process started.");
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                // Reads the mode from the configuration manager on every attempt, rather than from
                // AppUserMode, which is copied only once in the constructor.
                UserMode appUserMode = _configurationManager.AppUserMode;

                // Returning here still runs the finally block, which hides the loading indicator
                // and clears _tapped.
                if (!UserInputIsValid(Pin, appUserMode))
                {
                    return;
                }

                // A PIN shorter than the configured length goes through AddLeadingZeroInPin with
                // that length. The result is written back to Pin, so the bound entry shows it, and
                // the padded value is what gets authenticated and later stored.
                if (Pin.Length < _configurationManager.Config.PinLength)
                {
                    Pin = Pin.AddLeadingZeroInPin(_configurationManager.Config.PinLength);
                }
                var loginOperationResult = await AuthenticateUserLoginAttempt(appUserMode, _credentials, Pin).ConfigureAwait(true);
                // An error result with ErrorCode 0 is dropped without an alert; any other code is
                // shown through the alert service.
                if (loginOperationResult.OperationDetail.IsError)
                {
                    var errorDetail = loginOperationResult.OperationDetail;
                    if (errorDetail.ErrorCode != 0)
                    {
                        await _alertService.DisplayAlertUsingErrorInfo(errorDetail);
                    }
                }
                else
                {
                    await LogUserIntoApp(Pin, loginOperationResult);
                }
            }
            catch (Exception e)
            {
                // Any exception that reaches here is reported as code 992 with the translated
                // TryAgain message and then logged. That includes an OperationCanceledException
                // rethrown by LogUserIntoApp.
                var notHandledError = new OperationDetail(992, _translator.GetValue("TryAgain"));
                await _alertService.DisplayAlertUsingErrorInfo(notHandledError);

                _loggingService.Warn("Exception in User Login: " + e.Message);
                _loggingService.Debug("Exception in User Login: " + e.StackTrace);
                _loggingService.Debug($"Login failed. Because ({655}) : {_translator.GetValue("ErrorCode_655")}");
            }
            finally
            {
                _loggingService.Debug("Login process ended.");
                _activityIndicatorService.ShowLoading(false);
                // Clearing _tapped here lets the next attempt pass UserInputIsValid, whether this
                // one succeeded, failed or threw.
                _tapped = false;
            }
        }
       
        /// <summary>
        /// Runs only for a non-error result. Storing the PIN in the credentials and saving
        /// IsFirstLogin as false means later Single mode logins must match this PIN in
        /// AuthenticateUserLoginAttempt.
        /// </summary>
        private async Task LogUserIntoApp(string pin, OperationResult loginOperationResult)
        {
            try
            {
                _credentials.Pin = pin;

                _applicationProperties.SaveProperty(key: "IsFirstLogin", value: false);
                _applicationProperties.SaveProperty(key: "UserIsLoggedOut", value: false);
                if (_configurationManager.AppUserMode == UserMode.Single)
                {
                    // Shows the loading indicator again, because ExecuteBookOnLoginWorkflow hid it
                    // in its own finally block.
                    _activityIndicatorService.ShowLoading(true);
                    bool configUpdated = await _employeePortalWorkflow?.GetEmployeePortalConfig();
                    // The expiry timestamp is saved in UTC only when the config was updated, but
                    // TryGetEmployeePortalConfig is cleared either way.
                    if (configUpdated)
                    {
                        _applicationProperties.SaveProperty("EmployeePortalConfigExpireDt", DateTime.UtcNow);
                    }
                    _applicationProperties.SaveProperty("TryGetEmployeePortalConfig", false);
                }
                var navigationParameters = new NavigationParameters
                {
                    { "LoginOperationResult", loginOperationResult }
                };
                await NavigateToHomePage(navigationParameters);
            }
            catch (OperationCanceledException oex)
            {
                _loggingService.Debug($"Operation canceled exception in LogUserIntoApp: {oex.Message}");
                // Rethrown after logging, so the generic handler in ExecuteLoginWorkflow shows the
                // 992 alert.
                throw;
            }
            finally
            {
                _loggingService.Debug("LoginUserIntoApp: nav path = " + _navigationService.GetNavigationUriPath());
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// On UWP, HomePage is pushed onto the current stack. On Android and iOS, navigation goes
        /// to an absolute app URI, which replaces the stack with RootPage and HomePage. On any
        /// other platform no navigation happens.
        /// </summary>
        private async Task NavigateToHomePage(NavigationParameters navigationParameters) 
        {
            if (_device.RuntimePlatform == _device.UWP)
            {
                await _navigationService.NavigateAsync("HomePage", navigationParameters);
            }
            else if (_device.RuntimePlatform == _device.Android || _device.RuntimePlatform == "iOS")
            {
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/HomePage", UriKind.Absolute), navigationParameters);
            }
        }

        /// <summary>
        /// Only a Single mode user who is not on first login is checked against the stored PIN, and
        /// both IsValidPin on the stored credentials and AuthenticatePin must hold. Multi mode
        /// users and first logins always go on to the book-on request.
        /// </summary>
        private async Task<OperationResult> AuthenticateUserLoginAttempt(UserMode userMode, ICredentials credentials, string pin)
        {
            bool passwordMatchesCredentials = credentials.IsValidPin() && credentials.AuthenticatePin(pin);

            // Ensure user's pin works if not first login
            bool isFirstLogin = (bool)_applicationProperties.GetValueForKeyWithDefault("IsFirstLogin", false);
            // A missing IsFirstLogin property reads as false, so it counts as a later login. For
            // example: Single mode, IsFirstLogin false and a wrong PIN return error 620 without
            // calling the punch workflow.
            if (userMode == UserMode.Single && !isFirstLogin && !passwordMatchesCredentials)
            {
                return new OperationResult(new OperationDetail(620));
            }

            return await ExecuteBookOnLoginWorkflow(pin).ConfigureAwait(true);
        }

        /// <summary>
        /// Sends a BookOn punch request with the PIN and returns its result. Failures are reported
        /// here and turned into a fallback result rather than thrown to the caller.
        /// </summary>
        private async Task<OperationResult> ExecuteBookOnLoginWorkflow(string pin)
        {
            OperationResult result = null;

            try
            {
                _loggingService.Debug($"{nameof(ExecuteBookOnLoginWorkflow)} started");
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                _configurationManager.SetPreviousSiteConnectionInfo();
                result = await _dutyPunchWorkflow.ExecutePunchRequest(string.Empty, pin, RequestType.BookOn, true).ConfigureAwait(true);

                // Properties are saved only when the punch request returns without throwing.
                _applicationProperties.SaveAllProperties();
            }
            catch (OperationCanceledException oaex)
            {
                _loggingService.Warn("Operation canceled exception during punch request : " + oaex.Message);
                _loggingService.Debug("Operation canceled exception during punch request : " + oaex.StackTrace);
                // A cancellation shows the TaskWasCancelled alert and leaves result null.
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"));
            }
            catch (Exception e)
            {
                // Exceptions whose message contains "rootpage", in any casing, are swallowed
                // without logging or an alert. All others are logged and shown as code 992.
                if (!e.Message.ToLower().Contains("rootpage"))
                {
                    _loggingService.Warn("Exception during ExecuteBookOnLoginWorkflow punch request : " + e.Message);
                    _loggingService.Debug("Exception during ExecuteBookOnLoginWorkflow punch request : " + e.StackTrace);
                    var errorDetail = new OperationDetail(992, e);
                    await _alertService.DisplayAlertUsingErrorInfo(errorDetail);
                }
            }
            finally
            {
                _loggingService.Trace("The ExecuteBookOnLoginWorkflow punch request ended.");
                _activityIndicatorService.ShowLoading(false);
            }

            // Never returns null. A missing result becomes code 998, so the caller always has an
            // OperationDetail to inspect.
            return result ?? new OperationResult(new OperationDetail(998, "OkButtonTapPunchRequest"));
        }

        /// <summary>
        /// Restores the theme's input and hint colours after ShowAlertToUser switched them to the
        /// error colour. If the config or its ThemeColours is null, the colours are left as they
        /// are.
        /// </summary>
        private void ResetTextColors()
        {
            AlreadyHandlingTap = true;
            if (_configurationManager?.Config?.ThemeColours != null)
            {
                PinTextColor = Color.FromHex(hex: _configurationManager.Config.ThemeColours.InputText);
                PinPlaceHolderColor = Color.FromHex(hex: _configurationManager.Config.ThemeColours.HintText);
            }
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// The lock check comes first, so a locked app never reaches the PIN check. The lock alert
        /// is not awaited.
        /// </summary>
        private bool UserInputIsValid(string pin, UserMode userMode)
        {
            if (_appLockService.GetRegistrationLockstatus())
            {
                _loggingService.Debug("App is locked.Try again later.");
                _alertService.DisplayAlertWithTitle(_translator.GetValue("AppLocked"));
                return false;
            }
            // Multi mode skips the PIN format check but still needs a PIN. A login already in
            // progress (_tapped) also gets the 605 alert.
            if (_tapped || (!pin.IsValidPin() && (userMode != UserMode.Multi || pin == null)))
            {
                ShowAlertToUser(pin);
                return false;
            }
            // Marks a login as in progress; only the finally block of ExecuteLoginWorkflow clears
            // it.
            _tapped = true;
            return true;
        }

        /// <summary>
        /// Only an invalid PIN turns the entry to the error colour. A rejection caused by _tapped
        /// alone keeps the current colours but shows the same 605 alert.
        /// </summary>
        private void ShowAlertToUser(string pin)
        {
            if (!pin.IsValidPin())
            {
                PinTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
                PinPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            }

            _alertService.DisplayAlertForCode(605);
        }

        
        public void OnNavigatedFrom(INavigationParameters parameters)
        {           
            
            // nothing else to do here
        }
       
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // We reset this here to clear this value up after navigating back from the logout operation.
            AlreadyHandlingTap = false;
            // Hides any loading indicator still showing when this page is reached again.
            _activityIndicatorService.ShowLoading(false);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // nothing to do here
        }
        /// <summary>
        /// ResetTextColors runs here so the PIN entry starts with its theme colours. AppUserMode is
        /// copied once, so later configuration changes do not reach that property.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IAlertService alertService,
            IActivityIndicatorService activityIndicatorService, IApplicationProperties applicationProperties,
            IConfigurationManager configurationManager, ICredentials credentials,
            IOperatingSystemMethods operatingSystemMethods, IAppLockService appLockService,
            ILoggingService loggingService, ITranslator translator, IDutyPunchWorkflow dutyPunchWorkflow,INetworkManager networkManager, 
            IXamarinFormsDeviceWrapper device, IEmployeePortalWorkflow employeePortalWorkflow)
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _appLockService = appLockService;
            _loggingService = loggingService;
            _translator = translator;
            _dutyPunchWorkflow = dutyPunchWorkflow;
            _employeePortalWorkflow = employeePortalWorkflow;

            ResetTextColors();
            AppUserMode = _configurationManager.AppUserMode;
            _device = device;
            SetupToolBarItemsForiOS();
        }
    }
}
