/*
 * Drives a username and password page that registers the device through the app-config workflow
 * and then moves on according to the user mode. The constructor reads the user mode, applies the
 * theme input colours and builds the iOS toolbar. AuthenticateCommand raises AlreadyHandlingTap,
 * which disables the three tap-guarded commands while AuthenicateUser runs. AuthenicateUser
 * validates the input, copies the credentials into the shared ICredentials object, builds a token
 * request from it and runs the registration workflow. Success marks the view model authenticated
 * and navigates to LoginPage or SettingsPage, and failures are mapped to alerts. The stored
 * IsAuthenicated property also decides the page title, the instruction text and where Back goes.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using appCrenter=Microsoft.AppCenter;
using MemberMdeels= BrivaVan.Models.WebService;
using System.Collections.Generic;
using BrivaVan.Utilities;
using BrivaVan.CustomControls;

namespace BrivaVan.ViewModels
{
    public partial class ObnedorUserLoginPageViewModel : BindableBase, INavigationAware
    {
        private readonly ILoggingService _loggingService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IAppLockService _appLockService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IConfigurationManager _configurationManager;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Shared credential holder. SaveCredentialInfo writes the typed username and password into
        /// it, and GetRegisterDeviceRequestData reads them back together with ObnedorCode and the
        /// encrypted password.
        /// </summary>
        private readonly Interfaces.ICredentials _credentials;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IXamarinFormsDeviceWrapper _device;

        private DelegateCommand _displayToolBarPickerCommand;
        /// <summary>
        /// DisplayToolbarPicker calls Focus on this field, so it has to be assigned before that
        /// command runs.
        /// </summary>
        public ToolbarPickeriOS toolBarPickeriOS;
        private List<ToolbarItem> _toolBarItems;
        private DelegateCommand _navigateToAboutPageCommand;

        public ObnedorUserLoginPageViewModel(
            ILoggingService loggingService,
            IActivityIndicatorService activityIndicatorService,
            IAppLockService appLockService,
            IAlertService alertService,
            ITranslator translator,
            IConfigurationManager configurationManager,
            IApplicationProperties applicationProperties,
            IFeatureBaseWorkflow featureBaseWorkflow,
            IAppConfigWorkflow appConfigWorkflow,
            Interfaces.ICredentials credentials,
            INavigationService navigationService,
            IOperatingSystemMethods operatingSystemMethods,
            IXamarinFormsDeviceWrapper device)
        {
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _appLockService = appLockService;
            _alertService = alertService;
            _translator = translator;
            _configurationManager = configurationManager;
            _applicationProperties = applicationProperties;
            _featureBaseWorkflow = featureBaseWorkflow;
            _appConfigWorkflow = appConfigWorkflow;
            _credentials = credentials;
            _navigationService = navigationService;
            _operatingSystemMethods = operatingSystemMethods;
            _device = device;
            // Copied once at construction. AuthenicateUser, NavigateToLoginOrSettingsPage and
            // GetInstruction read _configurationManager.AppUserMode directly instead of this
            // property.
            AppUserMode = _configurationManager.AppUserMode;
            // Passes null because the event argument is not used. If no theme colours are
            // configured, the colours stay at their defaults.
            ResetTextColors(null);
            SetupToolBarItemsForiOS();
        }

        /// <summary>
        /// True only when the device wrapper reports iOS, the platform that gets the toolbar
        /// picker.
        /// </summary>
        public bool MoreButtonVisible
        {
            get
            {
                if (_device.RuntimePlatform != _device.iOS) return false;
                return true;
            }
        }

        /// <summary>
        /// The command is disabled while AlreadyHandlingTap is true. ObservesProperty re-evaluates
        /// CanExecute each time that property changes.
        /// </summary>
        public DelegateCommand DisplayToolBarPickerCommand =>
            _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand(DisplayToolbarPicker, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap));

        private void DisplayToolbarPicker()
        {
            AlreadyHandlingTap = true;
            // The Focus call is queued on the main thread rather than run inline, and the flag is
            // reset without waiting for it.
            _device.BeginInvokeOnMainThread(() => 
            {
                toolBarPickeriOS.Focus();
            });
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Builds a single About item whose text is the info icon glyph followed by the translated
        /// label. Regex.Unescape turns escape sequences in the string from GetFontUnicodeCharacter
        /// into real characters.
        /// </summary>
        private void SetupToolBarItemsForiOS() 
        {
            var AboutToolBarItem = new ToolbarItem
            {
                Command = NavigateToAboutPageCommand,
                Text = $@"{Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2"))} {_translator.GetValue("About")}",
                Priority = 1
            };

            var items = new List<ToolbarItem>
            {
                AboutToolBarItem
            };
            // A new list instance is assigned so that SetProperty sees a changed reference and
            // raises PropertyChanged.
            ToolBarItems = new List<ToolbarItem>(items);
        }

        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems;
            set => SetProperty(ref _toolBarItems, value);
        }

        /// <summary>
        /// Uses the same icon and translated label as the toolbar item, with " ... " between them.
        /// The text is rebuilt on every read.
        /// </summary>
        public string AboutText 
        { 
            get
            {
                return $@"{Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2"))} ... {_translator.GetValue("About")}";
            } 
        }

        /// <summary>
        /// The inverse of MoreButtonVisible, so non-iOS platforms show this About entry while iOS
        /// uses the toolbar item. It compares Device.RuntimePlatform with the literal "iOS" instead
        /// of using the injected wrapper.
        /// </summary>
        public bool AboutIsVisible {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return false;
                return true;
            } 
        }

        public DelegateCommand NavigateToAboutPageCommand => _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage));

        /// <summary>
        /// Declared async void because DelegateCommand takes an Action. The relative name
        /// "AboutPage" pushes onto the current navigation stack.
        /// </summary>
        private async void NavigateToAboutPage() 
        {
            await _navigationService.NavigateAsync("AboutPage");
        }

        /// <summary>
        /// Sets the text of both fields to InputText and both placeholders to HintText, replacing
        /// any InputError colours. It does nothing if the manager, its Config or ThemeColours is
        /// null.
        /// </summary>
        private void ResetTextColors(ItemTappedEventArgs obj)
        {
            if (_configurationManager?.Config?.ThemeColours != null)
            {
                UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
                PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
                UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
                PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
            }
        }


        #region Bindable Properties

        private UserMode _appUserMode;
        public UserMode AppUserMode
        {
            get => _appUserMode;
            set => SetProperty(ref _appUserMode, value);
        }

        /// <summary>
        /// Set only after a successful registration. OnNavigatedFrom reads it to decide whether to
        /// clear IsRegistered.
        /// </summary>
        private bool _isAuthenicated { get; set; }

        /// <summary>
        /// Shows only the app version when no BackendVersion is stored or when
        /// IsAppVersionGreaterThan returns 0. Otherwise the backend version is appended, for
        /// example "2.1.0   :    2.0.5".
        /// </summary>
        public string BuildVersion
        {
            get
            {
                var currentAppVersion = _operatingSystemMethods.GetVersionName();
                var backEndAppVersion = (string)_applicationProperties.GetValueForKeyWithDefault("BackendVersion", string.Empty);
                if (backEndAppVersion == string.Empty || currentAppVersion.IsAppVersionGreaterThan(backEndAppVersion) == 0)
                {
                    return currentAppVersion;
                }
                return currentAppVersion + "   :    " + backEndAppVersion;
            }
        }

        public Xamarin.Forms.Color UsernamePlaceHolderColor
        {
            get => _usernamePlaceHolderColor;
            set => SetProperty(ref _usernamePlaceHolderColor, value);
        }

        public Xamarin.Forms.Color UsernameTextColor
        {
            get => _usernameTextColor;
            set => SetProperty(ref _usernameTextColor, value);
        }

        private string _username;
        private Color _usernameTextColor, _usernamePlaceHolderColor, _passwordTextcolor, _passwordPlaceHolderColor;

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public Xamarin.Forms.Color PasswordPlaceHolderColor
        {
            get => _passwordPlaceHolderColor;
            set => SetProperty(ref _passwordPlaceHolderColor, value);
        }

        private string _password;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public Xamarin.Forms.Color PasswordTextcolor
        {
            get => _passwordTextcolor;
            set => SetProperty(ref _passwordTextcolor, value);
        }

        private bool _alreadyHandlingTap;

        /// <summary>
        /// Re-entry flag shared by the back, authenticate and toolbar commands. Its change
        /// notification is what makes those commands re-check CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        DelegateCommand _backCommand;
        public DelegateCommand BackCommand =>
        _backCommand ?? (_backCommand = new DelegateCommand(Back, () => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Before authentication, Back clears IsRegistered and resets the stack to RegistrationPage
        /// through an absolute URI. Once authenticated, it only pops this page.
        /// </summary>
        private async void Back()
        {
            bool isAuthenicated = (bool)_applicationProperties.GetValueForKeyWithDefault("IsAuthenicated", false);
            if (!isAuthenicated.Equals(true))
            {
                _applicationProperties.SaveProperty("IsRegistered", false);
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/RegistrationPage", UriKind.Absolute));
            }
            else
            {
                await _navigationService.GoBackAsync();
            }
        }

        DelegateCommand _authenicateCommand;
        public DelegateCommand AuthenticateCommand =>
        _authenicateCommand ?? (_authenicateCommand = new DelegateCommand(Authenticate, () => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// The finally block re-enables the guarded commands even if AuthenicateUser throws.
        /// AuthenicateUser catches general exceptions itself.
        /// </summary>
        private async void Authenticate()
        {
            try
            {
                AlreadyHandlingTap = true;
                await AuthenicateUser();
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        #endregion

        private async Task AuthenicateUser()
        {
            try
            {
                _loggingService.Debug("Obnedor user login process started.");
                // The spinner is shown before validation. The finally block hides it on every
                // exit, including the early return when validation fails.
                _activityIndicatorService.ShowLoading(true);
                if (!UserInputIsValid())
                    return;
                
                // Must run before the workflow, because GetRegisterDeviceRequestData reads the
                // username and password back from _credentials.
                SaveCredentialInfo();
                // ConfigureAwait(true) resumes on the captured context, so the property updates,
                // alerts and navigation below continue there.
                var registrationResult = await OkTapRegistrationWorkflow().ConfigureAwait(true);

                if (registrationResult.OperationDetail.IsError)
                {
                    var opDetail = registrationResult.OperationDetail;
                    // 401 and 404 each get a code-specific alert and then reach the final return.
                    if (opDetail.ErrorCode == (int)HttpStatusCode.Unauthorized || opDetail.ErrorCode == (int)HttpStatusCode.NotFound)
                    {
                        await _alertService.DisplayAlertForCode(opDetail.ErrorCode);
                    }
                    else if (opDetail.ErrorCode != (int)FailureEnum.NetworkTimeoutFailure &&
                             opDetail.ErrorCode != (int)FailureEnum.Success)
                    {
                        // Any other error code, except network timeout and success, clears the
                        // password field and rewords the generic server message before showing the
                        // error details.
                        Password = string.Empty;
                        opDetail.ErrorMsg = opDetail.ErrorMsg.Replace("Invalid Server Response", "User authentication failed");
                        await _alertService.DisplayAlertUsingErrorInfo(opDetail);
                        return;
                    }
                    else if (registrationResult.OperationDetail.ErrorCode == 80)
                    {
                        return;
                    }
                    else 
                    {
                        _loggingService.Debug( $"Registration failed. Because {opDetail.ErrorCode} : {opDetail.ErrorMsg}");
                        await _alertService.DisplayAlertForCode((int)AlertSituation.InsufficientRights);
                    }
                    return;
                }

                _loggingService.Trace("Registration process finished successfully.");
                // Recorded before navigating, so OnNavigatedFrom, which runs when this page is
                // left, does not clear IsRegistered.
                _isAuthenicated = true;
                if(_configurationManager.AppUserMode == UserMode.Shared)
                {
                    // The flag is persisted only in shared mode. In other modes this code leaves
                    // the stored value unchanged.
                    _applicationProperties.SaveProperty("IsAuthenicated", true);
                }
                await NavigateToLoginOrSettingsPage();

            }
            catch (Exception exception)
            {
                // Every exception ends up here and is shown as a generic failure alert, including
                // the OperationCanceledException rethrown by OkTapRegistrationWorkflow.
                var opDetails = new OperationDetail((int)FailureEnum.GenericFailure, exception);
                await _alertService.DisplayAlertUsingErrorInfo(opDetails);
                _loggingService.Warn("Exception in AuthenicateUser: " + exception.Message);
                _loggingService.Debug("Exception in AuthenicateUser: " + exception.StackTrace);
                _loggingService.Debug( $"Registration failed. Because ({(int)AlertSituation.RegistrationDataSaveFailed}) : {_translator.GetValue("ErrorCode_655")}");
            }
            finally
            {
                _loggingService.Debug("AuthenicateUser process ended.");
                _activityIndicatorService.ShowLoading(false);
            }
        }

        private void SaveCredentialInfo()
        {					
            _credentials.Username = Username;			
            _credentials.Password = Password;			
        }

        private async Task NavigateToLoginOrSettingsPage()
        {
            if (_configurationManager.AppUserMode == UserMode.Shared)
            {
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/LoginPage", UriKind.Absolute));

            }
            else
            {
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/SettingsPage", UriKind.Absolute));
            }
        }

        /// <summary>
        /// Builds the request and runs it through RunNonUiWorkflow. Cancellation is logged and
        /// rethrown to the caller's catch block. The trace line reads Data.OperationDetail, so the
        /// workflow is expected to return a non-null result.
        /// </summary>
        private async Task<OperationResult> OkTapRegistrationWorkflow()
        {
            OperationResult Data = null;
            try
            {
                var requestData = GetRegisterDeviceRequestData();
                // ConfigureAwait(false) affects only the rest of this method, which just logs. The
                // caller's own await still resumes on its captured context.
                Data = await _featureBaseWorkflow.RunNonUiWorkflow(() => _appConfigWorkflow.ManangerAppRegisterationWorkFlow(requestData), true).ConfigureAwait(false);
            }
            catch (OperationCanceledException operationCanceledException)
            {
                _loggingService.Warn("OkTapRegistrationWorkflow: " + operationCanceledException.Message);
                _loggingService.Debug("OkTapRegistrationWorkflow: " + operationCanceledException.StackTrace);
                throw;
            }

            _loggingService.Trace($"OkTapRegistrationWorkflow: {Data.OperationDetail.ErrorCode} Response Message: {Data.OperationDetail.ErrorMsg}");
           
            return Data;
        }

		/// <summary>
		/// Combines the stored ObnedorCode with the username just saved by SaveCredentialInfo and
		/// the encrypted password.
		/// </summary>
		private MemberMdeels.UserAuthTokenRequest GetRegisterDeviceRequestData()
		{	
		    return new MemberMdeels.UserAuthTokenRequest
		    {
		    		ClockInId = _credentials.ObnedorCode,
		    		UserName = _credentials.Username,
		    		EncryptedPassword = _credentials.GetEncryptedPassword()
		    };
		}

        #region Validation methods

        /// <summary>
        /// Checks run in order and stop at the first failure: app lock, then both fields invalid,
        /// then username, then password, so at most one alert appears. For example, a bad username
        /// with a valid password skips the combined check and shows only the username alert.
        /// </summary>
        private bool UserInputIsValid()
        {
            // When the registration lock is active, no field is highlighted and only the locked
            // alert is shown.
            if (_appLockService.GetRegistrationLockstatus())
            {
                _loggingService.Debug("App is locked.Try again later.");
                _alertService.DisplayAlertWithTitle(_translator.GetValue("AppLocked"));
                return false;
            }
            if (!Password.IsValidPassword() && !Username.isValidUsername())
            {
                DisplayObneDorCodePasswordErrorAndUsernameErrorAlertToUser();
                return false;
            }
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
            return true;
        }

        #endregion

        #region Error handling

        /// <summary>
        /// Paints the text and placeholder of both fields in the theme's InputError colour before
        /// showing the combined alert.
        /// </summary>
        private void DisplayObneDorCodePasswordErrorAndUsernameErrorAlertToUser()
        {
            PasswordTextcolor = Xamarin.Forms.Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode((int)AlertSituation.InvalidObneDorCodePasswordUsernameCombo);
        }

        private void DisplayUsernameErrorAlertToUser()
        {
            UsernameTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            UsernamePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertWithTitle(_translator.GetValue("UsernameNotKnown"));
        }

        private void DisplayPasswordErrorAlertToUser()
        {
            PasswordTextcolor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            PasswordPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            _alertService.DisplayAlertForCode((int)AlertSituation.PasswordNotCorrectionMessage);
        }

        #endregion

        /// <summary>
        /// Leaving the page without a successful registration clears IsRegistered, whichever way
        /// the user leaves.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_isAuthenicated == false)
            {
                _applicationProperties.SaveProperty("IsRegistered", false);
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        #region Bindable Propreties

        private string _instruction;
        public string Instruction
        {
            get => _instruction;
            set => SetProperty(ref _instruction, value);
        }

        private string _obneDorUserPageTitle;
        public string ObneDorUserPageTitle
        {
            get => _obneDorUserPageTitle;
            set => SetProperty(ref _obneDorUserPageTitle, value);
        }

        /// <summary>
        /// Runs before the page appears. A stored IsAuthenicated of false, or a missing value that
        /// defaults to false, gives the register title and mode instruction; any other value gives
        /// the login title and the manager instruction.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (_applicationProperties.GetValueForKeyWithDefault("IsAuthenicated", false).Equals(false))
            {
                Instruction = GetInstruction();
                ObneDorUserPageTitle = _translator.GetValue("Register");
            }
            else
            {
                ObneDorUserPageTitle = _translator.GetValue("Login");
                Instruction = _translator.GetValue("RequiredManagerForSin");
            }
        }

        /// <summary>
        /// Concatenates the translated instruction, the lower-cased mode name, a space and the
        /// lower-cased word for registration. Only an empty string is appended between the
        /// instruction and the mode, so any separator must come from the translated text.
        /// </summary>
        private string GetInstruction()
        {
            // Any mode other than Multi, not just Shared, gets the shared-mode label.
            var mode = _configurationManager.AppUserMode == UserMode.Multi ? _translator.GetValue("MultiUserMode") :_translator.GetValue("SharedUserMode");
            StringBuilder sb = new StringBuilder();
            sb.Append(_translator.GetValue("ObnedorUserRegisterInstruction"));
            sb.Append("");
            sb.Append(mode.ToLower());
            sb.Append(" ");
            sb.Append(_translator.GetValue("Registration").ToLower());
            return sb.ToString();
        }

        #endregion
    }
}
