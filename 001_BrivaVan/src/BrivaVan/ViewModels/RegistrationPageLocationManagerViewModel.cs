/*
 * Runs a sign-in and registration screen. It holds the code, username and password the page binds
 * to and checks them. A returning user's password is checked locally; otherwise a registration
 * workflow runs through the feature workflow service. On success it navigates to the maintenance
 * selection page. On each arrival, OnNavigatedTo clears the tap guard, resets most field colours,
 * then either shows the form or navigates straight on. AuthenticateCommand sets
 * AlreadyHandlingTap, which disables both commands through ObservesProperty, and the finally block
 * in Register clears it when the attempt ends.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.CustomControls;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public partial class RegistrationPageLocationManagerViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly IAppLockService _appLockService;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IOperatingSystemMethods _systemMethods;
        private readonly ITask _task;
        /// <summary>
        /// Initial value of the bindable AppName; nothing in this class changes it.
        /// </summary>
        private string _appName = "Location Manager";
        private DelegateCommand _displayToolBarPickerCommand;
        private List<ToolbarItem> _toolBarItems;
        private DelegateCommand _navigateToAboutPageCommand;
        private string _obnedorCode;
        private string _password;
        private string _username;
        /// <summary>
        /// Colours bound to each entry's text and placeholder. They stay default(Color) until
        /// SetupColors runs with a theme present, and the error helpers switch them to the theme's
        /// InputError colour.
        /// </summary>
        private Color _obnedorCodeTextColor, _obnedorCodePlaceHolderColor, _passwordTextcolor, _passwordPlaceHolderColor, _usernameTextColor, _usernamePlaceHolderColor;
        /// <summary>
        /// Shared tap guard: both commands can run only while it is false, so a second tap is
        /// ignored while an attempt is in progress.
        /// </summary>
        private bool _alreadyHandlingTap;
        /// <summary>
        /// Set true on arrival when "IsRegistered" is false. Register then never treats the typed
        /// username as a previous user, so an unregistered app always takes the network
        /// registration path.
        /// </summary>
        private bool _needsToRegister;
        private DelegateCommand<ItemTappedEventArgs> _authenicateCommand;

        /// <summary>
        /// Builds the toolbar items at construction, so the translator must already answer
        /// GetValue("About") at this point.
        /// </summary>
        public RegistrationPageLocationManagerViewModel(INavigationService navigationService,
            IAlertService alertService, IDeviceInfo deviceInfo,
            IActivityIndicatorService activityIndicatorService,
            IApplicationProperties applicationProperties,
            IConfigurationManager configurationManager,
            ICredentials credentials,
            IAppLockService appLockService,
            IFeatureBaseWorkflow featureBaseWorkflow,
            ILoggingService loggingService,
            ITranslator translator,
            IAppConfigWorkflow appConfigWorkflow,
            IXamarinFormsDeviceWrapper device,
            IOperatingSystemMethods systemMethods,
            ITask task)
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _appLockService = appLockService;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _appConfigWorkflow = appConfigWorkflow;
            _device = device;
            _systemMethods = systemMethods;
            _task = task;
            SetupToolBarItemsForiOS();
        }

        /// <summary>
        /// Created on first access. ObservesProperty raises CanExecuteChanged each time
        /// AlreadyHandlingTap changes, so bound buttons enable and disable with the guard.
        /// </summary>
        public DelegateCommand DisplayToolBarPickerCommand =>
            _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand
                (DisplayToolbarPickeriOS,
                    () =>
                    {
                        return !AlreadyHandlingTap;
                    }).ObservesProperty(() => AlreadyHandlingTap));


        private void DisplayToolbarPickeriOS()
        {
            // The flag is cleared once Focus is queued, so a picker dismissed without a choice
            // leaves both commands enabled.
            AlreadyHandlingTap = true;
            // The focus call is posted to the main thread and runs later. pickeriOS must already
            // be assigned by then.
            _device.BeginInvokeOnMainThread(() => { pickeriOS.Focus(); });
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// True only when the wrapped device reports iOS; false on every other platform.
        /// </summary>
        public bool MoreButtonVisible
        {
            get
            {
                if (!(_device.RuntimePlatform == _device.iOS))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Not assigned in this class; whoever owns the picker control sets it before
        /// DisplayToolbarPickeriOS runs.
        /// </summary>
        public ToolbarPickeriOS pickeriOS { get; set; }

        /// <summary>
        /// Builds a single About toolbar item bound to NavigateToAboutPageCommand. Regex.Unescape
        /// turns escape sequences in the font lookup result into the actual icon character, which
        /// is prefixed to the translated label.
        /// </summary>
        private void SetupToolBarItemsForiOS()
        {
            var aboutItem = new ToolbarItem
            {
                Command = NavigateToAboutPageCommand,
                Text = Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " " +
                       _translator.GetValue("About"),
                Priority = 1
            };
            var toolbarItems = new List<ToolbarItem> {aboutItem};
            // Assigned through the property setter so SetProperty raises PropertyChanged and a
            // bound toolbar refreshes.
            ToolBarItems = new List<ToolbarItem>(toolbarItems);
        }

        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems;
            set => SetProperty(ref _toolBarItems, value);
        }

        /// <summary>
        /// Same icon and translated label as the toolbar item, joined by " ... " instead of a
        /// single space.
        /// </summary>
        public string AboutText =>
            Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " ... " +
            _translator.GetValue("About");

        /// <summary>
        /// The inverse of MoreButtonVisible: false on iOS, true elsewhere. It reads the static
        /// Device class rather than the injected _device wrapper.
        /// </summary>
        public bool AboutIsVisible
        {
            get
            {
                return Device.RuntimePlatform == Device.iOS
                    ? false
                    : true;
            }
        }

        public DelegateCommand NavigateToAboutPageCommand =>
            _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage));

        /// <summary>
        /// async void, so a failure in NavigateAsync cannot be observed or caught by the command
        /// that invoked it.
        /// </summary>
        private async void NavigateToAboutPage()
        {
            await _navigationService.NavigateAsync("AboutPage");
        }

        public string AppName
        {
            get { return _appName; }
            set { SetProperty(ref _appName, value); }
        }

        /// <summary>
        /// Asked of the operating system methods on every read; nothing is cached.
        /// </summary>
        public string VersionNumber => _systemMethods.GetVersionName();

        public string ObnedorCode
        {
            get { return _obnedorCode; }
            set { SetProperty(ref _obnedorCode, value); }
        }

        public Color ObnedorCodeTextColor
        {
            get { return _obnedorCodeTextColor; }
            set { SetProperty(ref _obnedorCodeTextColor, value); }
        }

        public Color ObnedorCodePlaceHolderColor
        {
            get { return _obnedorCodePlaceHolderColor; }
            set { SetProperty(ref _obnedorCodePlaceHolderColor, value); }
        }

        public Color PasswordPlaceHolderColor
        {
            get { return _passwordPlaceHolderColor; }
            set { SetProperty(ref _passwordPlaceHolderColor, value); }
        }

        public Color PasswordTextcolor
        {
            get { return _passwordTextcolor; }
            set { SetProperty(ref _passwordTextcolor, value); }
        }

        public Color UsernamePlaceHolderColor
        {
            get { return _usernamePlaceHolderColor; }
            set { SetProperty(ref _usernamePlaceHolderColor, value); }
        }

        public Color UsernameTextColor
        {
            get { return _usernameTextColor; }
            set { SetProperty(ref _usernameTextColor, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        /// <summary>
        /// Private, but still raises PropertyChanged through SetProperty, which is what
        /// ObservesProperty on both commands listens for.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        public bool NeedsToRegister
        {
            get { return _needsToRegister; }
            set { SetProperty(ref _needsToRegister, value); }
        }

        /// <summary>
        /// The tapped item argument is ignored both by the CanExecute lambda and by Authenticate;
        /// only the guard decides.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> AuthenticateCommand =>
            _authenicateCommand ?? (_authenicateCommand = new DelegateCommand<ItemTappedEventArgs>(Authenticate,
                x =>
                {
                    return !AlreadyHandlingTap;
                }).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Register is async void, so this returns at Register's first await. The catch only sees
        /// exceptions thrown synchronously before that point; otherwise the flag is cleared by
        /// Register's finally block.
        /// </summary>
        private void Authenticate(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                // Stores user mode 0 before every attempt, whether or not it later succeeds.
                _applicationProperties.SaveProperty("UserMode", 0);
                Register();
            }

            catch
            {
                AlreadyHandlingTap = false;
                throw;
            }
        }

        /// <summary>
        /// On iOS the navigation is delayed by 200 ms through the injected ITask. Other platforms
        /// navigate immediately.
        /// </summary>
        private async Task NavigateToMaintanceSelectionPage()
        {
            if (_device.RuntimePlatform == _device.iOS)
            {
                await _task.Delay(200);
            }

            await _navigationService.NavigateAsync("MaintanenceSelectionPage");
        }

        /// <summary>
        /// Returns after the first failing check, so one attempt shows exactly one alert. The lock
        /// check comes first, so a locked app shows no field errors at all.
        /// </summary>
        private bool UserInputIsValid()
        {
            if (_appLockService.GetRegistrationLockstatus())
            {
                _loggingService.Debug("App is locked.Try again later.");
                _alertService.DisplayAlertWithTitle(_translator.GetValue("AppLocked"));
                return false;
            }

            // The combined checks must run before the single-field ones. Example: all three fields
            // invalid gives alert 607. Code and password invalid with a valid username gives 606.
            // Username and password invalid with a valid code skips both combined checks and shows
            // only the username alert. The password error then surfaces on the next attempt.
            if (!ObnedorCode.IsValidObnedorCode() && !Password.IsValidPassword() && !Username.isValidUsername())
            {
                DisplayObneDorCodePasswordErrorAndUsernameErrorAlertToUser();
                return false;
            }

            if (!ObnedorCode.IsValidObnedorCode() && !Password.IsValidPassword())
            {
                DisplayObneDorCodePasswordErrorAlertToUser();
                return false;
            }

            // Reached only when at least one of code and password is valid.
            if (!Username.isValidUsername())
            {
                DisplayUsernameErrorAlertToUser();
                return false;
            }

            if (!Password.IsValidPassword())
            {
                DisplayPasswordErrorAlertToUser();
                return false;
            }

            if (!ObnedorCode.IsValidObnedorCode())
            {
                DisplayObneDorCodeErrorAlertToUser();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each error helper turns its field's text and placeholder to the theme InputError colour
        /// before raising its alert. The colour stays until SetupColors runs on a later arrival.
        /// </summary>
        private void DisplayUsernameErrorAlertToUser()
        {
            UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertWithTitle(_translator.GetValue("UsernameNotKnown"));
        }

        private void DisplayObneDorCodeErrorAlertToUser()
        {
            ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            ObnedorCodePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode(600);
        }

        private void DisplayPasswordErrorAlertToUser()
        {
            PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode(621);
        }

        private void DisplayObneDorCodePasswordErrorAlertToUser()
        {
            ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            ObnedorCodePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode(606);
        }

        private void DisplayObneDorCodePasswordErrorAndUsernameErrorAlertToUser()
        {
            ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            ObnedorCodePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode(607);
        }


        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            //Nothing needs to be handled here.
        }

        /// <summary>
        /// Clears the guard first, so a tap left pending from an earlier visit does not keep the
        /// commands disabled when the page is shown again.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            SetupColors();
            // Defaults to false, so a fresh install with no stored value shows the registration
            // form.
            var isAppRegistered = (bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false);
            if (!isAppRegistered)
            {
                NeedsToRegister = true;
                return;
            }

            // Defaults to true, so a missing value also shows the form instead of skipping past
            // it.
            var userIsLoggedOut =
                (bool)_applicationProperties.GetValueForKeyWithDefault("UserIsLoggedOut", true);
            if (userIsLoggedOut)
            {
                // Prefills the stored code and username. The password is always blanked, so it
                // must be typed again.
                ObnedorCode = _credentials.ObnedorCode;
                Username = _credentials.Username;
                Password = string.Empty;
                return;
            }

            // Registered and not logged out: the form is skipped and the user goes straight to
            // maintenance selection.
            await NavigateToMaintanceSelectionPage();
        }

        /// <summary>
        /// Runs only when the configuration and its theme colours exist; otherwise the colours keep
        /// whatever values they had. ObnedorCodePlaceHolderColor is not set here.
        /// </summary>
        private void SetupColors()
        {
            if (_configurationManager?.Config?.ThemeColours != null)
            {
                UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
                PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
                ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
                PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
                UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            //Nothing needs to be handled here.
        }

        /// <summary>
        /// Reads from the stored credentials, not from the bound properties. For a new user,
        /// SaveCredentials in Register runs first so the request carries what was just typed.
        /// </summary>
        private UserAuthTokenRequest GetRegisterDeviceRequestData()
        {
            return new UserAuthTokenRequest
            {
                ClockInId = _credentials.ObnedorCode,
                UserName = _credentials.Username,
                EncryptedPassword = _credentials.GetEncryptedPassword()
            };
        }

        /// <summary>
        /// Takes one of two paths. A previous user with an unexpired auth is checked locally
        /// against the stored password, with no network call. Any other case clears
        /// "SiteLocationsDownloaded" and runs the manager registration workflow through
        /// RunNonUiWorkflow.
        /// </summary>
        private async Task<OperationResult> OkTapRegistrationWorkflow(bool isPreviousUser)
        {
            OperationResult responseOfWokflow = null;
            try
            {
                if (isPreviousUser && !_configurationManager.IsUserAuthExpired())
                {
                    responseOfWokflow = AuthenticateUserLoginAttempt(_credentials, Password);
                }
                else
                {
                    _applicationProperties.SaveProperty("SiteLocationsDownloaded", false);
                    var requestData = GetRegisterDeviceRequestData();
                    // ConfigureAwait(false) means the logging below may run off the UI thread.
                    // Register's own await still resumes on its captured context.
                    responseOfWokflow = await _featureBaseWorkflow
                        .RunNonUiWorkflow(() => _appConfigWorkflow.ManangerAppRegisterationWorkFlow(requestData)
                            , true).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Logged, then rethrown; Register's outer catch turns it into the 989 alert like
                // any other exception.
                _loggingService.Warn(
                    $"Operation canceled exception in App Registration Tapped Workflow: {ex.Message}");
                _loggingService.Debug(
                    $"Operation canceled exception in App Registration Tapped Workflow: {ex.StackTrace}");
                throw;
            }

            // Expects both paths to have produced a result, since OperationDetail is read without
            // a null check.
            _loggingService.Trace(
                $"Registration response received from Obnedor webservice. Response code : {responseOfWokflow.OperationDetail.ErrorCode} Response Message: {responseOfWokflow.OperationDetail.ErrorMsg}");
            return responseOfWokflow;
        }

        /// <summary>
        /// A correct password gives a detail with code 0. Any other password gives code 998 with a
        /// fixed English message.
        /// </summary>
        private OperationResult AuthenticateUserLoginAttempt(ICredentials credentials, string password)
        {
            if (credentials.AuthenticatePassword(password))
            {
                return new OperationResult(new OperationDetail(0));
            }

            return new OperationResult(new OperationDetail(
                    998
                    , "Password is invalid. Please try again"))
                ;
        }

        /// <summary>
        /// Nested try: the inner catch turns any exception into an alert, and the outer finally
        /// always hides the spinner and clears AlreadyHandlingTap. That includes the early returns
        /// after a validation failure or an error alert.
        /// </summary>
        private async void Register()
        {
            try
            {
                try
                {
                    _loggingService.Debug("Registration process started.");
                    // The spinner is shown before validation, which is why even a rejected input
                    // relies on the finally block to hide it.
                    _activityIndicatorService.ShowLoading(true, _translator.GetValue("Registering"));
                    if (!UserInputIsValid())
                    {
                        return;
                    }

                    var isPreviousUser = false;
                    // A previous user means the app is registered and the typed username matches
                    // the stored one exactly, case included.
                    if (!NeedsToRegister && Username.Equals(_credentials.Username))
                    {
                        isPreviousUser = true;
                    }

                    // Only a new user's entries are persisted before the workflow. A previous
                    // user's stored credentials stay untouched whether or not the password check
                    // passes.
                    if (!isPreviousUser)
                    {
                        SaveCredentials();
                    }

                    var result
                        = await OkTapRegistrationWorkflow(isPreviousUser);

                    // On iOS there is a further 1000 ms pause before the result is acted on.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Task.Delay(1000);
                    }

                    if (result.OperationDetail.IsError)
                    {
                        var detailFromResult = result.OperationDetail;

                        // For 401 and 404 the alert is chosen by code, and the saved credentials
                        // are kept.
                        if (detailFromResult.ErrorCode == 401 ||
                            detailFromResult.ErrorCode == 404)
                        {
                            await _alertService.DisplayAlertForCode(detailFromResult.ErrorCode);
                            return;
                        }

                        // Any other error code except 120 and 0 clears username and password and
                        // persists the cleared values. The code stays, so the user must type both
                        // again.
                        if (detailFromResult.ErrorCode != 120 &&
                            detailFromResult.ErrorCode != 0)
                        {
                            Username = string.Empty;
                            Password = string.Empty;
                            SaveCredentials();
                            detailFromResult.ErrorMsg.Replace("Invalid Server Response",
                                "User authentication failed");
                            await _alertService.DisplayAlertUsingErrorInfo(detailFromResult);
                            return;
                        }

                        // Reached when IsError is set but the code is 120 or 0. These get the
                        // generic 640 alert, and the credentials are left as they are.
                        _loggingService.Debug(
                            $"Registration failed. Because {detailFromResult.ErrorCode} : {detailFromResult.ErrorMsg}");
                        await _alertService.DisplayAlertForCode(640);
                        return;
                    }

                    _loggingService.Trace("Registration process finished successfully.");
                    // Marks the app registered, so the next OnNavigatedTo leaves NeedsToRegister
                    // false and the local password path becomes possible.
                    _applicationProperties.SaveProperty("IsRegistered", true);
                    await NavigateToMaintanceSelectionPage();
                }
                catch (Exception ex)
                {
                    // Every exception from the steps above, including the rethrown cancellation,
                    // is wrapped in a detail with code 989 for the alert.
                    var errorInfo = new OperationDetail(989, ex);
                    await _alertService.DisplayAlertUsingErrorInfo(errorInfo);
                    _loggingService.Warn($"Exception in App Registration: {ex.Message}");
                    _loggingService.Debug($"Exception in App Registration: {ex.StackTrace}");
                    _loggingService.Debug(
                        $"Registration failed. Because (655) : {_translator.GetValue("ErrorCode_655")}");
                }
            }
            finally
            {
                _loggingService.Debug("Registration process ended.");
                _activityIndicatorService.ShowLoading(false);
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// ObnedorCode is trimmed before it is stored, while username and password are stored
        /// exactly as typed. A null ObnedorCode makes Trim throw, and the exception reaches the 989
        /// handler in Register.
        /// </summary>
        private void SaveCredentials()
        {
            _credentials.ObnedorCode = ObnedorCode.Trim();
            _credentials.Username = Username;
            _credentials.Password = Password;
        }
    }
}
