/*
 * View model for the registration page: the user enters an ObnedorCode and a user mode, and
 * tapping the authenticate command registers the device and then routes to the next page. Register
 * checks the lock and the input, builds device data through GetRegisterDeviceRequestData, and runs
 * the web workflow in OkTapRegistrationWorkflow. It then saves the registration flags in
 * NavigateToPage before navigating. A single AlreadyHandlingTap flag gates all three commands, so
 * only one handler runs at a time. OnNavigatedTo asks for iOS notification permission and starts
 * GPS listening on iPads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Polly;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BrivaVan.CustomControls;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using IActivityIndicatorService = BrivaVan.Interfaces.IActivityIndicatorService;
using IConfigurationManager = BrivaVan.Interfaces.IConfigurationManager;
using ILoggingService = BrivaVan.Interfaces.ILoggingService;
using ITranslator = BrivaVan.Interfaces.ITranslator;
using IXamarinApplication = BrivaVan.Interfaces.IXamarinApplication;
using IXamarinFormsDeviceWrapper = BrivaVan.Interfaces.IXamarinFormsDeviceWrapper;

namespace BrivaVan.ViewModels
{
    public partial class RegistrationPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IAppLockService _appLockService;
        private readonly IResourceDictionaryCreator _resourceDictionaryCreator;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly ILocationProvider _locationProvider;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IGeolocator _geoLocator;
        private readonly IXamarinApplication _application;
        private string _title;
        /// <summary>
        /// Set once input passes validation and cleared in Register's finally block, so a second
        /// tap during a run fails UserInputIsValid.
        /// </summary>
        private bool _tapped;
        private bool _alreadyHandlingTap;
        private DelegateCommand _displayToolBarPickerCommand;
        /// <summary>
        /// Public so the view can assign its picker control; DisplayToolbarPicker dereferences it
        /// when invoked.
        /// </summary>
        public ToolbarPickeriOS toolBarPickeriOS;
        private List<ToolbarItem> _toolBarItems;
        private DelegateCommand _navigateToAboutPageCommand;
        private DelegateCommand _authenticateCommand;
        private UserMode _selectedUserMode;
        private bool _pinEntryVisibility;
        private string _obnedorCode;
        private string _pin;
        private Color _obnedorCodeTextColor, _obnedorCodePlaceHolderColor, _pinTextColor, _pinPlaceHolderColor;
        private DelegateCommand<ItemTappedEventArgs> _textChangedCommand;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public RegistrationPageViewModel
            (
                INavigationService navigationService,
                IAlertService alertService,
                IDeviceInfo deviceInfo,
                IActivityIndicatorService activityIndicatorService,
                IApplicationProperties applicationProperties,
                IConfigurationManager configurationManager,
                ICredentials credentials,
                IOperatingSystemMethods operatingSystemMethods,
                IAppLockService appLockService,
                IResourceDictionaryCreator resourceDictionaryCreator,
                IFeatureBaseWorkflow featureBaseWorkflow,
                ILoggingService loggingService,
                ITranslator translator,
                IAppConfigWorkflow appConfigWorkflow,
                ILocationProvider locationProvider,
                IXamarinFormsDeviceWrapper device, 
                IGeolocator geoLocator, 
                IXamarinApplication application
            )
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _deviceInfo = deviceInfo;
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _appLockService = appLockService;
            _resourceDictionaryCreator = resourceDictionaryCreator;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _appConfigWorkflow = appConfigWorkflow;
            _locationProvider = locationProvider;
            _device = device;
            _geoLocator = geoLocator;
            _application = application;
            // Runs after every field is assigned because it reads _configurationManager; the null
            // argument is ignored by ResetTextColors.
            ResetTextColors(null);
            // This getter creates NavigateToAboutPageCommand lazily, so the toolbar item and the
            // About button share one command instance.
            SetupToolBarItemsForiOS();
        }
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }
        /// <summary>
        /// The opposite of AboutIsVisible: iOS shows this button, which opens the toolbar picker,
        /// while other platforms show the About entry directly.
        /// </summary>
        public bool MoreButtonVisible 
        {
            get
            {
                if (_device.RuntimePlatform == _device.iOS)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Like the other commands here, CanExecute re-evaluates whenever AlreadyHandlingTap
        /// changes, so the button is disabled while any handler is running.
        /// </summary>
        public DelegateCommand DisplayToolBarPickerCommand =>
            _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand(DisplayToolbarPicker,
                                                 () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        private void DisplayToolbarPicker()
        {
            AlreadyHandlingTap = true;
            // Focus is queued on the main thread, so the flag is cleared below before the picker
            // actually gains focus.
            _device.BeginInvokeOnMainThread(() =>
            {
                _ = toolBarPickeriOS.Focus();
            });
            AlreadyHandlingTap = false;
        }
        private void SetupToolBarItemsForiOS()
        {
            var aboutMenuItem = new ToolbarItem
            {
                Command = NavigateToAboutPageCommand,
                Text = $"{System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2"))} {_translator.GetValue("About")}",
                Priority = 1
            };

            var itemList = new List<ToolbarItem>
            {
                aboutMenuItem
            };

            ToolBarItems = new List<ToolbarItem>(itemList);
        }
        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems;
            set => SetProperty(ref _toolBarItems, value);
        }
        public string AboutText => System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " ... " + _translator.GetValue("About");
        public bool AboutIsVisible
        {
            get
            {
                if (_device.RuntimePlatform == _device.iOS)
                {
                    return false;
                }
                return true;
            }
        }
        public DelegateCommand NavigateToAboutPageCommand =>
            _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage,
                                                () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        private async void NavigateToAboutPage()
        {
            AlreadyHandlingTap = true;
            // The flag stays set for the whole navigation await, which blocks the other commands
            // until the page has been pushed.
            await _navigationService.NavigateAsync(nameof(AboutPage));
            AlreadyHandlingTap = false;
        }
        public DelegateCommand AuthenticateCommand =>
            _authenticateCommand ?? (_authenticateCommand = new DelegateCommand(Register,
                                                () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        /// <summary>
        /// Checks run in this order: registration lock, then the in-progress/_tapped guard together
        /// with code validation. Success sets _tapped, which Register's finally block resets.
        /// </summary>
        private bool UserInputIsValid()
        {
            if (_appLockService.GetRegistrationLockstatus())
            {
                _loggingService.Debug($"App is locked.Try again later.");
                // The alert task is discarded, so validation returns false without waiting for the
                // user to dismiss it.
                _ = _alertService.DisplayAlertWithTitle(_translator.GetValue("AppLocked"), null);
                return false;
            }

            // An invalid code or a repeat tap both go to ShowAlertToUser; only an invalid code
            // also turns the field red.
            if (_tapped || !ObnedorCode.IsValidObnedorCode())
            {
                ShowAlertToUser();
                return false;
            }

            _tapped = true;
            return true;
        }
        /// <summary>
        /// Async void command handler, so every exception must be caught here; the finally block
        /// always clears the tap flags and hides the loader, including on the early return.
        /// </summary>
        private async void Register()
        {
            try
            {
                AlreadyHandlingTap = true;
                _loggingService.Debug("Registration process started.");
                // The mode is saved and the loader is shown before validation, so a rejected
                // attempt still stores the chosen mode.
                _applicationProperties.SaveProperty("UserMode", SelectedUserMode, true);
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Registering"));
                if (!UserInputIsValid())
                {
                    return;
                }
                var result = await OkTapRegistrationWorkflow();

                if (result.NavToPage > 0)
                {
                    // Applied before any error alert is shown, so a result that carries both
                    // navigation and an error still gets the resource dictionary.
                    _resourceDictionaryCreator.SetResourceDictionary();
                }

                if (result.OperationDetail.IsError)
                {
                    var result1 = result.OperationDetail;
                    // Codes other than 0 and 120 show the error's own details; 0 and 120 fall to
                    // the branch below, which logs them and shows generic alert 640.
                    if (result1.ErrorCode != 120 && result1.ErrorCode != 0)
                    {
                        await _alertService.DisplayAlertUsingErrorInfo(result1);
                    }
                    else if (result.OperationDetail.ErrorCode != 80)
                    {
                        _loggingService.Debug($"Registration failed. Because {result1.ErrorCode} : {result1.ErrorMsg}");
                        await _alertService.DisplayAlertForCode(640);
                    }
                }

                // Runs even after an error alert. For example, an error with NavToPage 0 shows the
                // error alert and then alert 987.
                if (result.NavToPage > 0)
                {
                    _loggingService.Trace("Registration process finished successfully.");
                    await NavigateToPage(result.ResponseObject);
                }
                else
                {
                    _loggingService.Trace("Registration failed");
                    await _alertService.DisplayAlertForCode(987);
                }
            }
            catch (Exception ex)
            {
                // Every unexpected exception, including a rethrown cancellation from
                // OkTapRegistrationWorkflow, is reported as code 989.
                var result1 = new OperationDetail(989, ex);
                await _alertService.DisplayAlertUsingErrorInfo(result1);
                _loggingService.Warn($"Exception in App Registration: {ex.Message}");
                _loggingService.Debug($"Exception in App Registration: {ex.StackTrace}");
                _loggingService.Debug($"Registration failed. Because ({655}) : {_translator.GetValue("ErrorCode_655")}");
            }
            finally
            {
                AlreadyHandlingTap = false;
                _loggingService.Debug("Registration process ended.");
                _activityIndicatorService.ShowLoading(false);
                _tapped = false;
            }
        }
        /// <summary>
        /// Persists the post-registration flags, then picks the next page by platform and user
        /// mode. Platforms other than UWP, Android and iOS save the flags but do not navigate.
        /// </summary>
        private async Task NavigateToPage(IResponse response)
        {
            var isSingleUserMode = _configurationManager.AppUserMode == UserMode.Single;
            // Both flags take the single-mode value: true only in single-user mode.
            _applicationProperties.SaveProperty("IsFirstLogin", isSingleUserMode, false);
            _applicationProperties.SaveProperty("UserIsLoggedOut", isSingleUserMode, false); 

            _applicationProperties.SaveProperty(nameof(Constants.ObnedorConstants.Config.IsRegistered), true, false);
            // Properties are flushed before navigation, so the registered state survives if the
            // app stops on the next page.
            await _application.SavePropertiesAsync();
            HomePage.NewConfigFileCheckDone = true;
            if (_device.RuntimePlatform == _device.UWP)
            {
                // On UWP, single mode goes to LoginPage and every other mode goes to HomePage,
                // using a relative navigation.
                await _navigationService.NavigateAsync(isSingleUserMode ? "LoginPage" : "HomePage");
            }
            else if (_device.RuntimePlatform == _device.Android || _device.RuntimePlatform == "iOS")
            {
                if (!isSingleUserMode)
                {
                // The configured DisableEnhancedEmployeeLogin value is stored as OnPremise and
                // then read back to choose between the settings-or-login path and
                // ObnedorUserLoginPage.
                _applicationProperties.SaveProperty("OnPremise", _configurationManager.DisableEnhancedEmployeeLogin, true);
                if ((bool)_applicationProperties.GetValueForKeyWithDefault(
                        "OnPremise", false, true))
                {
                   await NavigateToSettingsOrLoginPage();
                }
                else
                {
                    await _navigationService.NavigateAsync("ObnedorUserLoginPage");
                }
                   
                }
                else
                {
                    await _navigationService.NavigateAsync("app:///RootPage/LoginPage");
                }
            }
        }
        private async Task NavigateToSettingsOrLoginPage()
        {
            // Only in Shared mode does this lead to LoginPage; Multi and every other mode go to
            // SettingsPage. Both are absolute URIs that reset the navigation stack.
            _applicationProperties.SaveProperty("IsAuthenicated", true, true);
            if (_configurationManager.AppUserMode == UserMode.Shared)
            {
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/LoginPage", UriKind.Absolute));
            }
            else
            {
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/SettingsPage", UriKind.Absolute));
            }
        }
        private void ShowAlertToUser()
        {
            // Re-validates independently, so a repeat tap with a valid code shows only the alert
            // and leaves the colours unchanged.
            if (!ObnedorCode.IsValidObnedorCode())
            {
                ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
                ObnedorCodePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputError);
            }

            // Alert code 600 for Multi mode; Single and Shared both get 605.
            var errorCode = _configurationManager.AppUserMode == UserMode.Multi ? 600 : 605;
            _ = _alertService.DisplayAlertForCode(errorCode);
        }
        public int SelectedUserMode
        {
            get => (int)_selectedUserMode;
            // The bound int is converted through Enum.ToObject; for example, 2 becomes the
            // UserMode whose underlying value is 2.
            set => SetProperty(ref _selectedUserMode, (UserMode)(Enum.ToObject(typeof(UserMode), value)));
        }
        public bool PinEntryVisibility
        {
            get => _pinEntryVisibility;
            set => SetProperty(ref _pinEntryVisibility, value);
        }
        public string ObnedorCode
        {
            get => _obnedorCode;
            set
            {
                SetProperty(ref _obnedorCode, value);
                // The credentials store keeps a trimmed copy while the bound field keeps exactly
                // what was typed. For example, " AB1 " is stored as "AB1".
                _credentials.ObnedorCode = value.Trim();
            }
        }
        public string Pin
        {
            get => _pin;
            set
            {
                SetProperty(ref _pin, value);
                _credentials.Pin = value;
            }
        }
        public Color ObnedorCodeTextColor
        {
            get => _obnedorCodeTextColor;
            set => SetProperty(ref _obnedorCodeTextColor, value);
        }
        public Color ObnedorCodePlaceHolderColor
        {
            get => _obnedorCodePlaceHolderColor;
            set => SetProperty(ref _obnedorCodePlaceHolderColor, value);
        }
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

        public DelegateCommand<ItemTappedEventArgs> TextChangedCommand =>
            _textChangedCommand ?? (_textChangedCommand = new DelegateCommand<ItemTappedEventArgs>(ResetTextColors));
        /// <summary>
        /// Bound to TextChangedCommand, so any edit clears the error colours set by
        /// ShowAlertToUser. The event argument is not used, and nothing changes until theme colours
        /// are loaded.
        /// </summary>
        private void ResetTextColors(ItemTappedEventArgs obj)
        {
            if(_configurationManager?.Config?.ThemeColours != null)
            {
            ObnedorCodeTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
            PinTextColor = Color.FromHex(_configurationManager.Config.ThemeColours.InputText);
            ObnedorCodePlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
            PinPlaceHolderColor = Color.FromHex(_configurationManager.Config.ThemeColours.HintText);
            }
        }
        /// <summary>
        /// Marks ReadyToCallConfigAPI before the workflow runs. A cancellation is logged and
        /// rethrown to Register, and any other exception propagates unlogged.
        /// </summary>
        private async Task<OperationResult> OkTapRegistrationWorkflow()
        {
            RegisterDeviceRequestData requestData;
            OperationResult result = null;
            try
            {
                requestData = GetRegisterDeviceRequestData();
                _applicationProperties.SaveProperty("ReadyToCallConfigAPI", true, true);
                // ConfigureAwait(false) lets the logging below and Register's continuation resume
                // without the captured context.
                result = await _featureBaseWorkflow.RunNonUiWorkflow(() => _appConfigWorkflow.RegisterationWorkFlow(requestData), true).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Operation canceled exception in App Registration Tapped Workflow: {ex.Message}");
                _loggingService.Debug($"Operation canceled exception in App Registration Tapped Workflow: {ex.StackTrace}");
                throw;
            }
            _loggingService.Trace($"Registration response received from Obnedor webservice. Response code : {result.OperationDetail.ErrorCode} Response Message: {result.OperationDetail.ErrorMsg}");
            return result;
        }
        public string BuildVersion
        {
            get
            {
                var appVersion = _operatingSystemMethods.GetVersionName();
                var backEndVersion = (string)_applicationProperties.GetValueForKeyWithDefault(
                    "BackendVersion", string.Empty, true);

                // Shows only the app version when no backend version is stored or the comparison
                // returns 0. Otherwise both are shown, for example "2.1   :    2.3".
                return backEndVersion == string.Empty || appVersion.IsAppVersionGreaterThan(backEndVersion) == 0 ? appVersion : $"{appVersion}   :    {backEndVersion}";
            }
        }
        private RegisterDeviceRequestData GetRegisterDeviceRequestData()
        {
            return new RegisterDeviceRequestData
            {
                DeviceData = GetDeviceData(),
                DatabaseId = ObnedorCode.Trim(),
                Pin = string.Empty
            };
        }
        private DeviceData GetDeviceData()
        {
            return new DeviceData
            {
                Manufacturer = _deviceInfo.GetManufacturer(),
                Model = _deviceInfo.GetModel(),
                OsName = Device.RuntimePlatform,
                OsVersion = _deviceInfo.GetOsVersion()
            };
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// Async void navigation callback: the catches below log errors from the permission request
        /// and the GPS start, so they never escape.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            try
            {
                // The notification permission request is made only on iOS and only when the helper
                // reports IsNotificationUp, and HasSystemDialogDisplay is recorded first.
                if (Device.RuntimePlatform == "iOS")
                {
                    var firstTimeLaunchPermissionHelper = DependencyService.Get<IFirstTimeLaunchPermissionHelper>();
                    if (firstTimeLaunchPermissionHelper.IsNotificationUp())
                    {
                        _applicationProperties.SaveProperty("HasSystemDialogDisplay", true, true);
                        firstTimeLaunchPermissionHelper.RequestNotificationPermission();
                    }
                }
                await StartGpsForiPad();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Geo location task has been cancelled {ex.Message} ");
            }
            catch (Exception ex)
            {
                _loggingService.Warn($"Geo location task has already been started {ex.Message} ");
            }
        }      
        private async Task StartGpsForiPad()
        {
            try
            {
                // Limited to iPads, that is a Tablet idiom on iOS; every other device returns
                // without starting the locator.
                if (_device.Idiom == TargetIdiom.Tablet && _device.RuntimePlatform == _device.iOS)
                {
                    _loggingService.Trace("StartGpsForiPad()");
                    var locator = _geoLocator;
                    var locationStatus = await _locationProvider.ValidateLocationStatus(locator);
                    if (!locationStatus.IsError)
                    {
                        // A minimum time of 10000 ticks is one millisecond, with 50 as the minimum
                        // distance, no heading and no listener settings. It runs only when
                        // ValidateLocationStatus reports no error.
                        await locator.StartListeningAsync(new TimeSpan(ticks: 10000), 50, false, null);
                    }
                }
            }

            catch (OperationCanceledException)
            {
                // Both catch blocks rethrow unchanged, leaving logging to OnNavigatedTo.
                throw;
            }

            catch (Exception)
            {
                throw;
            }
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// A new list is built on each read, so the translated labels follow the current translator
        /// values in Single, Multi, Shared order.
        /// </summary>
        public List<string> UserModesList => new List<string>(3)
        {
            _translator.GetValue("SingleUserMode"),
            _translator.GetValue("MultiUserMode"),
            _translator.GetValue("SharedUserMode")
        };
    }
}
