/*
 * Drives the home screen. It turns the stored punch response and configuration into the set of
 * visible buttons and the label of the main button, and turns taps into book-on, book-off,
 * check-call and SOS punches. A tap opens a Sin/Pin popup, an NFC scan or a QR scan. The popup
 * answers through the "ExecutePunchWorkflow" message and scans arrive through HandleNewTag, and
 * both end in a punch request. ExecutePunchUiWorkflow sends the punch, HandlePunchResponse stamps
 * call times and stores the response in application properties, and RefreshUI then recomputes the
 * screen. OnNavigatedTo adds message and sync subscriptions and OnNavigatedFrom removes them, so
 * the two must stay paired.
 */
using CarouselView.FormsPlugin.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVan.Features.Duty;
using BrivaVan.Features.EmployeePortal;
using BrivaVan.Features.SearchForWork;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Models.SearchForWork;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Views;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class HomePageViewModel : SinPopupViewModel, IDestructible, INavigationAware
    {
        private readonly IAlertService _alertService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly IJsonManager _jsonManager;
        private readonly INavigationService _navigationService;
        private readonly INetworkManager _networkManager;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IScannerService _scannerService;
        private readonly BrivaVan.Data.ISyncService _syncService;
        private readonly ICheckCallUiService _checkCallUiService;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly ILocationProvider _locationProvider;
        private readonly IHeartbeatOperation _heartbeatOperation;
        private readonly Plugin.Geolocator.Abstractions.IGeolocator _locator;
        private readonly IPopupNavigationWrapper _popupNavigationWrapper;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IScheduleTourOperation _scheduleTourOperation;
        private readonly IDeviceInfo _deviceInfo;
        private readonly ICheckCallPunchWorkflow _checkCallPunchWorkflow;
        private readonly ITask _task;
        private readonly IMessagingCenter _messagingCenter;
        private readonly IXamarinApplication _application;
        private readonly ISearchForWorkWorkflow _searchForWorkWorkflow;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IDutyPunchWorkflow _dutyPunchWorkflow;
        private readonly ICheckCallNotification _checkCallNotification;
        private readonly IMediaService _mediaService;
        private readonly IEmployeePortalWorkflow _employeePortalWorkflow;

        private bool _serviceButtonVisibility;
        private DelegateCommand<ItemTappedEventArgs> _serviceTappedCommand;
        private DelegateCommand<string> _menuButtonTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToSettingsCommand;
        private DelegateCommand<ItemTappedEventArgs> _searchForWorkTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToAboutCommand;
        private DelegateCommand<ItemTappedEventArgs> _portlTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _themeButtonTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _voicemailTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _logoutCommand;
        private DelegateCommand _displayToolBarPickerCommand;
        /// <summary>
        /// Records which call the last punch stamped. SavedActualTimeOnCallType, SetupBookOff and
        /// the check-call path set it; SavePunchResponseData and the result alert read it, so it
        /// must be set before those run.
        /// </summary>
        private CallType _callType = CallType.Unknown;
        /// <summary>
        /// Focused by DisplayToolbarPicker. Nothing in this class assigns it, so it must be set
        /// before that command runs.
        /// </summary>
        public CustomControls.ToolbarPickeriOS toolBarPickeriOS;
        private DelegateCommand _navigateToAboutPageCommand;
        /// <summary>
        /// When true, UnsubscribeToEvent also drops the "ExecutePunchWorkflow" subscription.
        /// Logout, multi-user settings navigation and photo book-on set it, and nothing here resets
        /// it to false, so once set, every later navigation away drops that subscription.
        /// </summary>
        private bool _toUnsubscribeUIWorkflow;
        /// <summary>
        /// Time of the last accepted scan. HandleNewTag uses it to ignore repeats within one
        /// second.
        /// </summary>
        private DateTime _lastScanDt = DateTime.MinValue;
        private string _buildVersion;
        /// <summary>
        /// Backing field for AlreadyHandlingTap. The guarded commands observe it and disable
        /// themselves while it is true.
        /// </summary>
        private bool _alreadyHandlingTap;
        /// <summary>
        /// Static, so every instance shares it: while one punch runs, any "ExecutePunchWorkflow"
        /// message to any instance is dropped.
        /// </summary>
        private static bool _alreadyExecutingPunch;
        /// <summary>
        /// The icon string doubles as the state of the main button. SetRequestType and
        /// SetMenuButtonVisibility branch on it, so renaming an icon changes which punch a tap
        /// sends. It holds the book-on icon until RefreshUI first runs.
        /// </summary>
        public string _menuButtonIcon = "icon-enter2";
        private bool _portalButtonVisibility;
        private bool _searchForWorkButtonVisibility;
        private DelegateCommand _navigateToCallsCommand;
        private string _menuButtonText;
        private string _checkCallBackgroundColor;
        private string _checkCallButtonTextColor;
        private bool _checkCallVisibility;
        private DateTime _nextCheckCall;
        /// <summary>
        /// Static one-shot timer that reruns RefreshUI at the next call time. SetNextRefreshUICall
        /// replaces the reference on every refresh.
        /// </summary>
        private static System.Threading.Timer _timer;

        private List<ToolbarItem> _toolBarItems;
        private bool _checkCallButtonVisibility;
        private bool _bookOffButtonVisibility;
        private bool _menuButtonVisibility;
        private DelegateCommand _checkCallButtonCommand;
        private DelegateCommand _bookOffbuttonCommand;

        /// <summary>
        /// Unity picks this constructor because of the attribute. Unlike the other constructor, it
        /// resolves the NFC scanner from the Xamarin.Forms DependencyService instead of taking it
        /// as a parameter.
        /// </summary>
        [InjectionConstructor]
        public HomePageViewModel(
            INavigationService navigationService,
            IAlertService alertService,
            IActivityIndicatorService activityIndicatorService,
            ICredentials credentials,
            IOperatingSystemMethods operatingSystemMethods,
            INetworkManager networkManager,
            IJsonManager jsonManager,
            IScannerService scannerService,
            IApplicationProperties applicationProperties,
            BrivaVan.Data.ISyncService syncService,
            ILoggingService loggingService,
            ITranslator translator,
            IDutyPunchWorkflow dutyPunchWorkflow,
            ILocationProvider locationProvider,
            IHeartbeatOperation heartbeatOperation,
            ICheckCallUiService checkCallUiService,
            ICheckCallPunchWorkflow checkCallPunchWorkflow,
            Plugin.Geolocator.Abstractions.IGeolocator locator,
            IConfigurationManager configurationManager,
            IPopupNavigationWrapper popupNavigationWrapper,
            ITask task,
            IDeviceInfo deviceInfo,
            IXamarinFormsDeviceWrapper device,
            IScheduleTourOperation scheduleTourOperation,
            IMessagingCenter messagingCenter,
            ICheckCallNotification checkCallNotification,
            IXamarinApplication application,
            IMediaService mediaService,
            ISearchForWorkWorkflow searchForWorkWorkflow,
            IEmployeePortalWorkflow employeePortalWorkflow)
               : base(credentials, applicationProperties, loggingService, configurationManager, popupNavigationWrapper, messagingCenter)
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _networkManager = networkManager;
            _jsonManager = jsonManager;
            _scannerService = scannerService;
            _applicationProperties = applicationProperties;
            _syncService = syncService;
            _loggingService = loggingService;
            _translator = translator;
            _locationProvider = locationProvider;
            _heartbeatOperation = heartbeatOperation;
            _checkCallUiService = checkCallUiService;
            _locator = locator;
            _popupNavigationWrapper = popupNavigationWrapper;
            _device = device;
            _scheduleTourOperation = scheduleTourOperation;
            _activityIndicatorService = activityIndicatorService;
            _dutyPunchWorkflow = dutyPunchWorkflow;
            _deviceInfo = deviceInfo;
            _checkCallPunchWorkflow = checkCallPunchWorkflow;
            _task = task;
            _messagingCenter = messagingCenter;
            _checkCallNotification = checkCallNotification;
            _application = application;
            _mediaService = mediaService;
            _nfcScannerService = Xamarin.Forms.DependencyService.Get<INfcScannerService>();
            _searchForWorkWorkflow = searchForWorkWorkflow;
            _employeePortalWorkflow = employeePortalWorkflow;

            // Runs last because it reads the translator, the configuration manager and the command
            // properties, and all of these need the fields above assigned first.
            SetupToolBarPicker();
        }

        /// <summary>
        /// Same wiring as the injection constructor, except that the caller supplies the NFC
        /// scanner.
        /// </summary>
        public HomePageViewModel(
            INavigationService navigationService,
            IAlertService alertService,
            IActivityIndicatorService activityIndicatorService,
            ICredentials credentials,
            IOperatingSystemMethods operatingSystemMethods,
            INetworkManager networkManager,
            IJsonManager jsonManager,
            IScannerService scannerService,
            IApplicationProperties applicationProperties,
            BrivaVan.Data.ISyncService syncService,
            ILoggingService loggingService,
            ITranslator translator,
            IDutyPunchWorkflow dutyPunchWorkflow,
            ILocationProvider locationProvider,
            IHeartbeatOperation heartbeatOperation,
            ICheckCallUiService checkCallUiService,
            ICheckCallPunchWorkflow checkCallPunchWorkflow,
            Plugin.Geolocator.Abstractions.IGeolocator locator,
            IConfigurationManager configurationManager,
            IPopupNavigationWrapper popupNavigationWrapper,
            ITask task,
            IDeviceInfo deviceInfo,
            IXamarinFormsDeviceWrapper device,
            IScheduleTourOperation scheduleTourOperation,
            INfcScannerService nfcScannerService,
            IMessagingCenter messagingCenter,
            ICheckCallNotification checkCallNotification,
            IXamarinApplication application,
            IMediaService mediaService,
            ISearchForWorkWorkflow searchForWorkWorkflow,
            IEmployeePortalWorkflow employeePortalWorkflow)
                : base(credentials, applicationProperties, loggingService, configurationManager, popupNavigationWrapper, messagingCenter)
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _configurationManager = configurationManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _networkManager = networkManager;
            _jsonManager = jsonManager;
            _scannerService = scannerService;
            _applicationProperties = applicationProperties;
            _syncService = syncService;
            _loggingService = loggingService;
            _translator = translator;
            _locationProvider = locationProvider;
            _heartbeatOperation = heartbeatOperation;
            _checkCallUiService = checkCallUiService;
            _locator = locator;
            _popupNavigationWrapper = popupNavigationWrapper;
            _device = device;
            _scheduleTourOperation = scheduleTourOperation;
            _activityIndicatorService = activityIndicatorService;
            _dutyPunchWorkflow = dutyPunchWorkflow;
            _nfcScannerService = nfcScannerService;
            _deviceInfo = deviceInfo;
            _checkCallPunchWorkflow = checkCallPunchWorkflow;
            _task = task;
            _messagingCenter = messagingCenter;
            _checkCallNotification = checkCallNotification;
            _application = application;
            _mediaService = mediaService;
            _searchForWorkWorkflow = searchForWorkWorkflow;
            _employeePortalWorkflow = employeePortalWorkflow;

            SetupToolBarPicker();
        }

        public bool MoreButtonVisible
        {
            get => _device.RuntimePlatform == _device.iOS ? true : false;
        }

        /// <summary>
        /// The command can execute only while no other tap is being handled. ObservesProperty
        /// re-queries CanExecute whenever AlreadyHandlingTap changes.
        /// </summary>
        public DelegateCommand DisplayToolBarPickerCommand => _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand(
            DisplayToolbarPicker, () => { return !AlreadyHandlingTap; })
            .ObservesProperty(() => AlreadyHandlingTap));

        private void DisplayToolbarPicker()
        {
            // BeginInvokeOnMainThread only queues the focus call, so the guard is lowered again
            // before the picker actually receives focus.
            AlreadyHandlingTap = true;
            _device.BeginInvokeOnMainThread(() => { toolBarPickeriOS.Focus(); });
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Wipes the stored multi-user pin. RefreshUI calls this first, and NavigateToPhotoBookOn
        /// sets the pin again in multi-user mode.
        /// </summary>
        private void ClearMultiUserPin() => _applicationProperties.SaveProperty("SharedMultiUserPin", string.Empty, true);

        /// <summary>
        /// Each label is an icon glyph looked up in the font table and unescaped into a real
        /// character, followed by " ... " and the translated word.
        /// </summary>
        public string SettingsText => System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-cog2")) + " ... " + _translator.GetValue("Settings");
        public string CallsText => System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-clock3")) + " ... " + _translator.GetValue("Calls");
        public string AboutText => System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " ... " + _translator.GetValue("About");

        public bool AboutIsVisible
        {
            get => Device.RuntimePlatform == Device.iOS ? false : true;
        }

        /// <summary>
        /// Has no tap guard, unlike NavigateToAboutCommand, which uses the overload taking
        /// ItemTappedEventArgs.
        /// </summary>
        public DelegateCommand NavigateToAboutPageCommand => _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage));

        private async void NavigateToAboutPage() => await _navigationService.NavigateAsync("AboutPage");

        public string BuildVersion
        {
            get
            {
                var releaseVersion = _operatingSystemMethods.GetVersionName();
                var backendVersion = (string)_applicationProperties.GetValueForKeyWithDefault("BackendVersion", string.Empty, true);
                // With no stored backend version, or when IsAppVersionGreaterThan returns 0, only
                // the release version shows. Any other result shows both versions, separated by "
                // :    ".
                return backendVersion == string.Empty || releaseVersion.IsAppVersionGreaterThan(backendVersion) == 0
                       ? releaseVersion
                       : releaseVersion + "   :    " + backendVersion;
            }
            // The getter never reads _buildVersion. An assignment only raises a change
            // notification, and only when the value differs from the field; bound views then
            // re-read the computed value.
            set { SetProperty(ref _buildVersion, value); }
        }

        public bool DuressButtonVisibility => _configurationManager.Config.HomeScreenMenu.Contains(BrivaVan.Settings.HomeScreenMenuItem.Sos);

        /// <summary>
        /// Uses the SOS background colour when it is configured and non-empty, and falls back to
        /// the general home-button colour otherwise.
        /// </summary>
        public string DuressButtonBackgroundColor => !string.IsNullOrEmpty(_configurationManager?.Config?.ThemeColours?.SosButtonBackground)
            ? _configurationManager?.Config?.ThemeColours.SosButtonBackground
            : _configurationManager?.Config?.ThemeColours?.HomeButtonsBackground;

        public bool ServiceButtonVisibility { get => _serviceButtonVisibility; set { SetProperty(ref _serviceButtonVisibility, value); } }

        /// <summary>
        /// Opens the duty page; the command is disabled while another tap is being handled.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> ServiceTappedCommand =>
                _serviceTappedCommand ?? (_serviceTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToDuty, x =>
                {
                    return !AlreadyHandlingTap;
                }).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Pin entry is enabled only in multi-user mode.
        /// </summary>
        public bool IsPinEnabled => _configurationManager.AppUserMode != UserMode.Multi ? false : true;

        /// <summary>
        /// The change notification matters even though the property is private: every command built
        /// with ObservesProperty on it re-evaluates CanExecute when it flips.
        /// </summary>
        private bool AlreadyHandlingTap { get { return _alreadyHandlingTap; } set { SetProperty(ref _alreadyHandlingTap, value); } }

        public DelegateCommand<string> MenuButtonTappedCommand =>
    _menuButtonTappedCommand ?? (_menuButtonTappedCommand = new DelegateCommand<string>(
                        MenuButtonTapped,
                        x =>
                        {
                            return !AlreadyHandlingTap;
                        })
                                .ObservesProperty(() => AlreadyHandlingTap));

        public DelegateCommand<ItemTappedEventArgs> NavigateToSettingsCommand => _navigateToSettingsCommand
        ?? (_navigateToSettingsCommand = new DelegateCommand<ItemTappedEventArgs>(
            NavigateToSettingsPage, x =>
            {
                return !AlreadyHandlingTap;
            })
                .ObservesProperty(() => AlreadyHandlingTap));

        public DelegateCommand<ItemTappedEventArgs> NavigateToAboutCommand => _navigateToAboutCommand
?? (_navigateToAboutCommand = new DelegateCommand<ItemTappedEventArgs>(
    NavigateToAboutPage, x =>
    {
        return !AlreadyHandlingTap;
    })
        .ObservesProperty(() => AlreadyHandlingTap));

        public bool PortalButtonVisibility { get => _portalButtonVisibility; set { SetProperty(ref _portalButtonVisibility, value); } }
        public bool SearchForWorkButtonVisibility { get => _searchForWorkButtonVisibility; set { SetProperty(ref _searchForWorkButtonVisibility, value); } }

        /// <summary>
        /// This command and the next have no CanExecute guard, so AlreadyHandlingTap does not block
        /// repeated taps on them.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> PortlTappedCommand =>
                _portlTappedCommand ?? (_portlTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToPortal));

        /// <summary>
        /// The search-for-work button goes through the portal credential check, not straight to the
        /// page.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> SearchForWorkTappedCommand =>
                _searchForWorkTappedCommand ?? (_searchForWorkTappedCommand = new DelegateCommand<ItemTappedEventArgs>(CheckCanShowPortalCredentialsPopup));

        public bool SettingsButtonVisibility => Device.RuntimePlatform == Device.iOS ? false : true;

        /// <summary>
        /// Hidden in multi-user mode and on iOS. SetupToolBarPicker adds a Calls entry outside
        /// multi-user mode.
        /// </summary>
        public bool CallsVisibility => _configurationManager?.AppUserMode == UserMode.Multi || Device.RuntimePlatform == Device.iOS ? false : true;

        public bool LogOutButtonVisibilty => _configurationManager.AppUserMode == UserMode.Multi ? false : true;

        public DelegateCommand<ItemTappedEventArgs> LogoutCommand => _logoutCommand ?? (_logoutCommand = new DelegateCommand<ItemTappedEventArgs>(Logout));

        public DelegateCommand<ItemTappedEventArgs> ThemeButtonTappedCommand => _themeButtonTappedCommand ?? (_themeButtonTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToThemeUpdater));

        /// <summary>
        /// Constant false, so the theme button never shows even though its command exists.
        /// </summary>
        public bool ThemeButtonVisibility => false;

        public bool VoicemailButtonVisibility => _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.Voicemail);

        public DelegateCommand<ItemTappedEventArgs> VoicemailTappedCommand => _voicemailTappedCommand
                ?? (_voicemailTappedCommand = new DelegateCommand<ItemTappedEventArgs>(Voicemail));

        /// <summary>
        /// Single-user mode asks for confirmation first; other modes log out at once. A cancelled
        /// confirmation returns false, which also aborts the logout.
        /// </summary>
        private async void Logout(ItemTappedEventArgs obj)
        {
            var shouldLogout = _configurationManager.AppUserMode != UserMode.Single || await ShowLogoutConfirmation();
            if (shouldLogout)
            {
                // Marks the punch-workflow subscription for removal when this page is left.
                _toUnsubscribeUIWorkflow = true;

                _checkCallNotification.CancelCheckCallTimer();
                _applicationProperties.SaveProperty("UserIsLoggedOut", true, true);
                if (_device.RuntimePlatform == _device.iOS)
                {
                    await _task.Delay(300);
                }

                // The absolute URI replaces the whole navigation stack, so going back cannot
                // return to the home page.
                await _navigationService.NavigateAsync(new Uri("app:///RootPage/LoginPage", UriKind.Absolute));
            }
        }

        /// <summary>
        /// Book-on starts the background sync and book-off attempts one more background sync. Any
        /// other request type does nothing.
        /// </summary>
        private void SetupServiceDelivery(RequestType requestType)
        {
            if (requestType == RequestType.BookOn)
            {
                _syncService.StartBackgroundSync(_configurationManager, false);
            }
            else if (requestType == RequestType.BookOff)
            {
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
            }
        }

        /// <summary>
        /// Only book-on and book-off outside multi-user mode change sync state. The primary sync is
        /// marked incomplete, so the service button stays hidden until PrimarySyncCompleted is true
        /// again, and a sync is flagged as required.
        /// </summary>
        private void Setup(bool hasServiceDelivery, RequestType requestType)
        {
            if (requestType == RequestType.BookOff || requestType == RequestType.BookOn)
            {
                if (_configurationManager.AppUserMode != UserMode.Multi)
                {
                    _applicationProperties.SaveProperty("PrimarySyncCompleted", false, false);
                    _applicationProperties.SaveProperty("MustSync", true, true);
                    if (hasServiceDelivery)
                    {
                        SetupServiceDelivery(requestType);
                    }

                    // A positive site geofence distance replaces the stored GPS accuracy range;
                    // zero or a negative value leaves the previous range in place.
                    if (_configurationManager.PunchResponseData.SiteGPSGeofenceDistance > 0)
                    {
                        _applicationProperties.SaveProperty("GPSAccuracyRange", _configurationManager.PunchResponseData.SiteGPSGeofenceDistance, true);
                    }
                }
            }
        }

        private void SetServiceButtonVisibility()
        {
            // All four conditions must hold: primary sync done, still on duty, service delivery
            // enabled, and not multi-user mode.
            ServiceButtonVisibility = (IsPrimarySyncCompleted())
                                                && _configurationManager.IsStillOnDuty
                                                && _configurationManager.IsServiceDeliveryEnabled
                                                && (_configurationManager.AppUserMode != UserMode.Multi);
        }

        private bool CanAccessWebservice() => _networkManager.CanAccessWebservice(true);

        /// <summary>
        /// Counterpart of AddSyncHandler and of the NFC subscriptions. OnNavigatedFrom runs it so
        /// that a page no longer shown stops reacting to syncs and tags.
        /// </summary>
        private void CleanupHandlers()
        {
            _application.CleanupHandler(OnSyncCompleted, OnSyncFailed);
            _nfcScannerService.NewTag -= HandleNFCTag;
        }

        /// <summary>
        /// A missing key counts as not completed, so the service button stays hidden until the key
        /// is first set to true.
        /// </summary>
        private bool IsPrimarySyncCompleted() => _applicationProperties.ContainsKey("PrimarySyncCompleted")
                                                && (bool)_applicationProperties.GetValueForKey("PrimarySyncCompleted");

        /// <summary>
        /// A non-empty parameter means the SOS button. An empty parameter means the main context
        /// button, whose punch type comes from the current icon. In both cases nothing happens
        /// without webservice access.
        /// </summary>
        private async void MenuButtonTapped(string requestType)
        {
            try
            {
                // Disables every guarded command until the finally block re-enables it, even when
                // the dialog throws.
                AlreadyHandlingTap = true;
                if (!string.IsNullOrEmpty(requestType))
                {
                    if (CanAccessWebservice())
                    {
                        var sosPopupErrorMessage = await ShowSosPopup(requestType).ConfigureAwait(true);
                        if (sosPopupErrorMessage.Length > 0)
                        {
                            await _alertService.DisplayAlertWithTitle(sosPopupErrorMessage, null);
                        }
                    }
                }
                else
                {
                    if (CanAccessWebservice())
                    {
                        try
                        {
                            // Location must validate before any book-on, book-off or check-call
                            // dialog opens. A failed check shows its own error instead.
                            var operationDetail = await _locationProvider.ValidateLocationStatus(_locator);
                            if (!operationDetail.IsError)
                            {
                                // Unknown tells SetRequestType to derive the punch type from
                                // MenuButtonIcon.
                                SetRequestType(RequestType.Unknown);
                                await ShowCallDialog();
                            }
                            else
                            {
                                await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is wrapped in a generic 999 error detail, so the
                            // user sees an alert.
                            await _alertService.DisplayAlertUsingErrorInfo(new OperationDetail(999, ex, string.Empty)
                            );
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"{nameof(MenuButtonTapped)}=>: {ex.Message}");
                _loggingService.Debug($"{nameof(MenuButtonTapped)}=>: {ex.StackTrace}");
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Chooses the input method. With a stored Sin, ID-card scanning wins over QR scanning.
        /// Without a Sin, or with neither setting on, the Sin/Pin popup opens with the current
        /// request type and the stored check-call list.
        /// </summary>
        private async System.Threading.Tasks.Task ShowCallDialog()
        {
            try
            {
                bool isSinExist = !string.IsNullOrEmpty(_credentials.Sin);

                if (isSinExist && (bool)_applicationProperties.GetValueForKeyWithDefault("IsIdCardScan", false, true))
                {
                    await ShowNFCPopup();
                }
                else if (isSinExist && (bool)_applicationProperties.GetValueForKeyWithDefault("IsQRCodeScan", false, true))
                {
                    await ShowQRPopup();
                }
                else
                {
                    await _popupNavigationWrapper.PushAsync(_requestType, _callList, false);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("ShowCallDialog -" + ex.Message);
                // Rethrown so the caller's handler still logs it and the caller's finally block
                // re-enables taps.
                throw;
            }
        }

        /// <summary>
        /// NFC must be both available and enabled; otherwise the user is told to enable it. iOS
        /// scans through ScaniOS; Android attaches the tag handler and pushes the app's own popup.
        /// </summary>
        private async System.Threading.Tasks.Task ShowNFCPopup()
        {
            try
            {
                if (_nfcScannerService.IsAvailable && _nfcScannerService.IsEnable)
                {
                    if (_device.RuntimePlatform == _device.iOS)
                    {
                        ShowNFCPopupIniOS();
                    }
                    else
                    {
                        await ShowNFCPopupInAndroid();
                    }
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableNFC"), null);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("ShowNFC -" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Without camera permission the user is only told to grant it. With permission, Scan runs
        /// first and the one-shot "tagCode" subscription is added afterwards. The handler
        /// unsubscribes itself, so each subscription handles a single code. QR codes reach
        /// HandleNewTag with a null sender, which is how HandleNewTag tells them apart from NFC
        /// tags.
        /// </summary>
        private async System.Threading.Tasks.Task ShowQRPopup()
        {
            if (await _mediaService.GetCameraPermission())
            {
                await _scannerService.Scan();
                _messagingCenter.Subscribe<string>(this, "tagCode", (qrCode) =>
                {
                    _messagingCenter.Unsubscribe<string>(this, "tagCode");
                    HandleNewTag(null, qrCode);
                });
            }
            else
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"), null);
            }
        }

        private async System.Threading.Tasks.Task ShowNFCPopupInAndroid()
        {
            // Removing before adding keeps exactly one subscription, however often the popup
            // opens.
            _nfcScannerService.NewTag -= HandleNFCTag;
            _nfcScannerService.NewTag += HandleNFCTag;
            // Passes a null call list and a true flag, unlike the Sin/Pin popup call in
            // ShowCallDialog.
            await _popupNavigationWrapper.PushAsync(_requestType, null, true);
        }

        private void ShowNFCPopupIniOS()
        {
            try
            {
                if (_nfcScannerService.IsAvailable)
                {
                    // The flag is stored before the iOS scan starts.
                    _applicationProperties.SaveProperty("HasSystemDialogDisplay", true, true);
                    _nfcScannerService.ScaniOS();
                }
                else
                {
                    // The toast stays six seconds. The same message shows when the scan throws
                    // InvalidOperationException.
                    _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
                }
            }
            catch (OperationCanceledException)
            {
                _loggingService.Trace("NFC scanner operation has been cancelled");
            }
            catch (InvalidOperationException ex)
            {
                _loggingService.Trace("ScanNfc device do not have NFC functionality" + ex.Message);
                _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
            }
        }
        public DateTime LastScanDt { get => _lastScanDt; set { SetProperty(ref _lastScanDt, value); } }

        /// <summary>
        /// async void because event handlers cannot return a Task. It forwards the tag's scanned
        /// code.
        /// </summary>
        private async void HandleNFCTag(object sender, NfcTag nfcTag) => await HandleNewTag(sender, nfcTag.scannedCode);

        /// <summary>
        /// Shared end point for NFC and QR scans. The scanned code is sent in the pin position next
        /// to the stored Sin.
        /// </summary>
        private async System.Threading.Tasks.Task HandleNewTag(object sender, string scannedPinAsRFID)
        {
            try
            {
                var scannedDateTime = DateTime.UtcNow;
                // Debounce: a scan within one second of the last accepted scan is dropped.
                // Example: scans at 10:00:00.2 and 10:00:00.9 differ by 0.7 s, so the second
                // returns here and LastScanDt keeps the first time. The first scan compares
                // against DateTime.MinValue and always passes.
                var diff = (scannedDateTime - LastScanDt).TotalSeconds;
                if (diff > 0 && diff <= 1) return;
                LastScanDt = scannedDateTime;

                // Only NFC events carry the scanner as sender; QR codes arrive with a null sender.
                bool isNFC = sender is INfcScannerService;
                // On Android, with no popup on the stack, the handler detaches itself and the NFC
                // tag is ignored.
                if (isNFC && _device.RuntimePlatform == _device.Android && !_popupNavigationWrapper.HasPopupStack)
                {
                    _nfcScannerService.NewTag -= HandleNFCTag;
                    return;
                }

                _activityIndicatorService.ShowLoading();
                // ExecutePunchRequest takes the site argument first and the pin second, so the
                // stored Sin fills the site slot and the scanned code fills the pin slot.
                var result = await _dutyPunchWorkflow.ExecutePunchRequest(Sin, scannedPinAsRFID, _requestType, false, true);
                _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true, false, false, CallType.Unknown);
                if (!result.OperationDetail.IsError)
                {
                    // After a successful QR punch the scanner reopens and a toast shows the
                    // translated result code for twelve seconds. After a successful iOS NFC punch,
                    // the next iOS scan starts after three seconds.
                    if (!isNFC)
                    {
                        await ShowQRPopup();
                        _alertService.DisplayToast(_translator.GetValue($"ErrorCode_{result.OperationDetail.ErrorCode}"), 12000);
                    }
                    else if (_device.RuntimePlatform == _device.iOS)
                    {
                        await _task.Delay(3000);
                        ShowNFCPopupIniOS();
                    }
                }
                // Hides the loading indicator that was shown before the punch.
                _activityIndicatorService.ShowLoading(false);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("Task has been cancelled HandleNewTag HOMEPAGE " + ex.Message);
                _loggingService.Debug("Task has been cancelled HandleNewTag HOMEPAGE " + ex.Message);
            }
        }

        /// <summary>
        /// Unknown derives the type from the icon: the enter icon gives BookOn, the exit icon gives
        /// BookOff, and anything else, such as the checkmark, gives CheckCall. Any other value is
        /// stored as given.
        /// </summary>
        private void SetRequestType(RequestType requestType)
        {
            if (requestType == RequestType.Unknown)
            {
                _requestType = MenuButtonIcon == "icon-enter2" ? RequestType.BookOn : MenuButtonIcon == "icon-exit2" ? RequestType.BookOff : RequestType.CheckCall;
            }
            else
            {
                _requestType = requestType;
            }
        }

        /// <summary>
        /// Tells the duty page that it was opened from HomePage; taps stay blocked until navigation
        /// completes.
        /// </summary>
        private async void NavigateToDuty(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;

            var navParams = new NavigationParameters
            {
                { "Page", "HomePage"}
            };

            await _navigationService.NavigateAsync("DutyPage", navParams);
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// The URL carries the employee Pin as a query value, and only the part without it is
        /// logged. An unset PortalUrl shows alert 630; a failure to open the URI shows error 625.
        /// </summary>
        private async void NavigateToPortal(ItemTappedEventArgs obj)
        {
            string url = _configurationManager.Config.PortalUrl + "/Account/Login" + "?fromApp=App&employeePin=" + _credentials.Pin;
            _loggingService.Trace("Portal button tapped. URL : " + _configurationManager.Config.PortalUrl + "/Account/Login");

            if (_configurationManager.Config.PortalUrl != null)
            {
                try
                {
                    Device.OpenUri(new Uri(url));
                }
                catch (Exception ex)
                {
                    _loggingService.Warn("Exception occured while navigating to portal: " + ex.Message);
                    _loggingService.Debug("Exception occured while navigating to portal: " + ex.StackTrace);
                    var error = new OperationDetail(625, ex, string.Empty);
                    await _alertService.DisplayAlertUsingErrorInfo(error);
                }
            }
            else
            {
                await _alertService.DisplayAlertForCode(630);
            }
        }

        /// <summary>
        /// In multi-user mode the page is marked to drop its punch subscription, and unless the
        /// OnPremise setting is true, navigation goes to "ObnedorUserLoginPage". Otherwise the
        /// settings page receives the current ServiceButtonVisibility as its sync-button flag.
        /// </summary>
        private async void NavigateToSettingsPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;

            _loggingService.Trace("Navigating to Settings Page");

            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                _toUnsubscribeUIWorkflow = true;
            }

            if (_configurationManager.AppUserMode == UserMode.Multi && !(bool)_applicationProperties.GetValueForKeyWithDefault("OnPremise", false, true))
            {
                await _navigationService.NavigateAsync("ObnedorUserLoginPage");
            }
            else
            {
                var navParams = new NavigationParameters
                {
                    { "SyncButtonVisibility", ServiceButtonVisibility }
                };
                await _navigationService.NavigateAsync("SettingsPage", navParams);
            }

            AlreadyHandlingTap = false;
        }

        private async void NavigateToAboutPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;

            _loggingService.Trace("Navigating to About Page");

            var navParams = new NavigationParameters();

            await _navigationService.NavigateAsync("AboutPage", navParams);

            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Skips the credential popup when a portal login succeeded within the last month. Example:
        /// a login stored ten days ago goes straight to search-for-work; one stored forty days ago,
        /// none at all (DateTime.MinValue), or a time in the future shows the popup. Without
        /// webservice access, alert 715 shows. The loading indicator is hidden in every case.
        /// </summary>
        public async void CheckCanShowPortalCredentialsPopup(ItemTappedEventArgs obj)
        {
            try
            {
                _activityIndicatorService.ShowLoading();
                if (_networkManager.CanAccessWebservice(true))
                {
                    var currentTime = DateTime.UtcNow;
                    // This key holds the time of the last successful portal login, written by
                    // ExecutePortalCredententialsWorkflow.
                    var lastLoginTime = (DateTime)_applicationProperties.GetValueForKeyWithDefault("PortalCredentialsExpireDt", DateTime.MinValue, true);

                    bool gotAuthenticatedWithin1MonthThreshold = lastLoginTime > currentTime.AddMonths(-1) && lastLoginTime <= currentTime;

                    if (gotAuthenticatedWithin1MonthThreshold)
                    {
                        await NavigateToSearchForWorkPage();
                    }
                    else
                    {
                        await ShowPortalCredentialsPopup().ConfigureAwait(true);
                    }
                }
                else
                {
                    await _alertService.DisplayAlertForCode(715);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("Operation canceled exception CheckCanShowPortalCredentialsPopup " + ex.Message);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Checks the network again because this method is also reached after the credentials popup
        /// succeeds, not only from the check above.
        /// </summary>
        public async System.Threading.Tasks.Task NavigateToSearchForWorkPage()
        {
            try
            {
                _activityIndicatorService.ShowLoading();

                if (_networkManager.CanAccessWebservice(true))
                {
                    var navParams = new NavigationParameters();

                    await _navigationService.NavigateAsync("SearchForWorkPage", navParams);
                }
                else
                {
                    await _alertService.DisplayAlertForCode(715);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("Operation canceled exception NavigateToSearchForWorkPage " + ex.Message);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        private async void NavigateToThemeUpdater(ItemTappedEventArgs obj)
        {
            await _navigationService.NavigateAsync("ThemeChangerPage");
        }

        /// <summary>
        /// Returns the user's choice; a cancelled dialog counts as No.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ShowLogoutConfirmation()
        {
            try
            {
                return await _alertService.DisplayAlertAsync(
                                 _translator.GetValue("ConfirmationRequired"),
                                 _translator.GetValue("Logout") + "?",
                                 _translator.GetValue("Yes"),
                                 _translator.GetValue("No"));
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("Task has been cancelled - DisplayAlertAsync: " + ex.Message);
                _loggingService.Debug("Task has been cancelled - DisplayAlertAsync: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Subscribed through AddSyncHandler as the sync-completed handler: recomputes the screen
        /// and records a heartbeat.
        /// </summary>
        private void OnSyncCompleted(object sender, SyncParams e)
        {
            RefreshUI();
            _heartbeatOperation.RecordHeartbeat();
        }

        private void OnSyncFailed(object sender, Exception exception)
        { }

        /// <summary>
        /// Must be paired with CleanupHandlers, which OnNavigatedFrom runs, so handlers do not pile
        /// up across visits.
        /// </summary>
        private void AddSyncHandler()
        {
            _application.AddEventHandler(OnSyncCompleted, OnSyncFailed);
        }

        /// <summary>
        /// Multi-user mode opens a Sin/Pin popup set to SOS, and its result comes back through the
        /// "ExecutePunchWorkflow" message. Other modes show a confirmation with Cancel passed as
        /// the first button and Ok as the second. Only a false result starts the SOS punch with the
        /// stored credentials, and that punch is not awaited. The returned message is always empty.
        /// </summary>
        private async System.Threading.Tasks.Task<string> ShowSosPopup(string requestType)
        {
            try
            {
                string errorMessage = string.Empty;
                if (UserMode.Multi == _configurationManager.AppUserMode)
                {
                    // Setting the type to Sos also makes the message handler pass overtSos as
                    // true.
                    SetRequestType(RequestType.Sos);
                    await PopupNavigation.Instance.PushAsync(new SinPopup(RequestType.Sos, null), true);
                }
                else
                {
                    bool showDialog = await _alertService.DisplayAlertAsync(_translator.GetValue("SosSubmission"), _translator.GetValue("SosMessage"),
                   _translator.GetValue("Cancel"), _translator.GetValue("Ok"));

                    if (!showDialog)
                    {
                        ExecutePunchUiWorkflow(_credentials.Pin, _credentials.Sin, RequestType.Sos, true);
                    }
                }

                return errorMessage;
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("ShowSosPopup=>: " + ex.Message);
                _loggingService.Debug("ShowSosPopup=>: " + ex.StackTrace);
                throw;
            }
        }

        private async System.Threading.Tasks.Task ShowPortalCredentialsPopup()
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new PortalCredentialsPopup(), true);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("ShowPortalCredentialsPopup=>: " + ex.Message);
                _loggingService.Debug("ShowPortalCredentialsPopup=>: " + ex.StackTrace);
                throw;
            }
        }

        private async void Voicemail(ItemTappedEventArgs obj)
        {
            // Dials the voicemail number, or the general telephone number when no voicemail number
            // is configured.
            string number = !string.IsNullOrEmpty(_configurationManager.Config.Voicemail)
                                     ? _configurationManager.Config.Voicemail
                                     : _configurationManager.Config.Telephone;
            _loggingService.Trace("Voicemail button tapped.");
            try
            {
                Device.OpenUri(new Uri("tel:" + number));
            }
            catch (Exception ex)
            {
                var error = new OperationDetail(999, ex, string.Empty);
                await _alertService.DisplayAlertUsingErrorInfo(error);
            }
        }

        public DelegateCommand NavigateToCallsCommand => _navigateToCallsCommand
                                                         ?? (_navigateToCallsCommand = new DelegateCommand(NavigateToCalls));

        private async void NavigateToCalls()
        {
            await _navigationService.NavigateAsync("DutyCallsPage");
        }

        public void Destroy()
        {
            _loggingService.Trace("Homepage Destroy Called");
        }

        /// <summary>
        /// Removes message subscriptions and detaches the sync and NFC handlers.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            UnsubscribeToEvent();
            CleanupHandlers();
        }

        /// <summary>
        /// Resets the tap guard, which an earlier visit may have left set, and subscribes before
        /// anything else can send messages.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            SubscribeToEvent();
            AddSyncHandler();

            // Arriving from login with a result: a non-null response object is processed as a
            // book-on whose network request is skipped. Without a response object, the screen is
            // only refreshed.
            if (parameters != null && parameters.ContainsKey("LoginOperationResult"))
            {
                var result = parameters.GetValue<OperationResult>("LoginOperationResult");
                if (result?.ResponseObject != null)
                {
                    await ExecutePunchUiWorkflow(_credentials.Pin, _credentials.Sin, RequestType.BookOn, false, result).ConfigureAwait(true);
                }
                else
                {
                    RefreshUI();
                }
            }
            else
            {
                // Ordinary arrivals restart the check-call timer and return early, so location
                // listening is stopped only after arriving from login.
                _checkCallNotification.SetupCheckcallNotificationTimer();
                RefreshUI();
                return;
            }
            _locationProvider.StopListeningLocation(Plugin.Geolocator.CrossGeolocator.Current);
        }

        /// <summary>
        /// Builds the toolbar entries in priority order Settings, Calls, About. Calls is left out
        /// in multi-user mode, in line with CallsVisibility.
        /// </summary>
        private void SetupToolBarPicker()
        {
            var settingsItem = new ToolbarItem
            {
                Command = NavigateToSettingsCommand,
                Text = System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-cog2")) + " " + _translator.GetValue("Settings"),
                Priority = 1
            };

            var callsItem = new ToolbarItem
            {
                Command = NavigateToCallsCommand,
                Text = System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-clock3")) + " " + _translator.GetValue("Calls"),
                Priority = 2
            };

            var aboutItem = new ToolbarItem
            {
                Command = NavigateToAboutCommand,
                Text = System.Text.RegularExpressions.Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " " + _translator.GetValue("About"),
                Priority = 3
            };

            List<ToolbarItem> toolBarItemsList = new List<ToolbarItem>
            {
                settingsItem
            };

            if (_configurationManager.AppUserMode != UserMode.Multi)
            {
                toolBarItemsList.Add(callsItem);
            }

            toolBarItemsList.Add(aboutItem);
            ToolBarItems = new List<ToolbarItem>(toolBarItemsList);
        }

        /// <summary>
        /// On iOS, NFC tags are handled whenever the page is shown; Android attaches the handler
        /// only when its popup opens. A "CancelNFCButton" message detaches it.
        /// </summary>
        private void SubscribeToEvent()
        {
            if (_device.RuntimePlatform == _device.iOS)
            {
                _nfcScannerService.NewTag += HandleNFCTag;
            }

            _messagingCenter.Subscribe<NFCPopupViewModel>(this, "CancelNFCButton", (obj) =>
            {
                _nfcScannerService.NewTag -= HandleNFCTag;
            });

            _messagingCenter.Subscribe<string>(this, "UpdateBuildVersion", UpdateBuildVersion);

            // Unsubscribing first avoids a second handler, because UnsubscribeToEvent keeps this
            // subscription unless _toUnsubscribeUIWorkflow is set.
            _messagingCenter.Unsubscribe<SinPopupViewModel, (string, string, RequestType)>(this, "ExecutePunchWorkflow");
            _messagingCenter.Subscribe<SinPopupViewModel, (string, string, RequestType)>(this, "ExecutePunchWorkflow", async (sender, args) =>
            {
                // Drops the message while a punch is running in any instance, so a repeated submit
                // sends one request.
                if (_alreadyExecutingPunch)
                {
                    return;
                }

                // The overt SOS flag comes from the request type that ShowSosPopup left behind.
                await ExecutePunchUiWorkflow(args.Item1, args.Item2, args.Item3, _requestType == RequestType.Sos);
            });

            _messagingCenter.Unsubscribe<PortalCredentialsPopupViewModel, (string, string)>(this, "ExecutePortalCredentialsWorkflow");
            _messagingCenter.Subscribe<PortalCredentialsPopupViewModel, (string, string)>(this, "ExecutePortalCredentialsWorkflow", async (sender, args) =>
            {
                await ExecutePortalCredententialsWorkflow(args.Item1, args.Item2);
            });
        }

        /// <summary>
        /// Invoked by the "UpdateBuildVersion" message and appends the message's string to the
        /// release version.
        /// </summary>
        private void UpdateBuildVersion(string sender)
        {
            var releaseVersion = _operatingSystemMethods.GetVersionName();
            this.BuildVersion = releaseVersion + " : " + sender;
        }

        /// <summary>
        /// Resets the proof-of-presence flag and, in multi-user mode, keeps the pin for the upload
        /// page. It then replaces the navigation stack with the photo uploader, passing the token
        /// from the punch response.
        /// </summary>
        private async System.Threading.Tasks.Task NavigateToPhotoBookOn(PunchResponseData response, string pin)
        {
            _applicationProperties.SaveProperty("ProofOfPresenceDone", false, true);
            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                _applicationProperties.SaveProperty("SharedMultiUserPin", pin, true);
            }

            NavigationParameters navParams = new NavigationParameters
            {
                { "SasToken", response.ProofOfPresenceToken },
                { "Pin", pin },
            };

            await _navigationService.NavigateAsync(new Uri("app:///RootPage/PhotosUploaderPage", UriKind.Absolute), navParams);
        }

        /// <summary>
        /// Mirrors SubscribeToEvent. The punch-workflow message stays subscribed unless a flow
        /// marked it for removal.
        /// </summary>
        private void UnsubscribeToEvent()
        {
            _messagingCenter.Unsubscribe<string>(this, "tagCode");
            _messagingCenter.Unsubscribe<string>(this, "UpdateBuildVersion");
            _messagingCenter.Unsubscribe<NFCPopupViewModel>(this, "CancelNFCButton");

            if (_toUnsubscribeUIWorkflow)
            {
                _messagingCenter.Unsubscribe<SinPopupViewModel, (string, string, RequestType)>(this, "ExecutePunchWorkflow");
            }

            _messagingCenter.Unsubscribe<PortalCredentialsPopupViewModel, (string, string)>(this, "ExecutePortalCredentialsWorkflow");
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public string MenuButtonText
        {
            get => _menuButtonText;
            set { SetProperty(ref _menuButtonText, value); }
        }

        public string MenuButtonIcon
        {
            get => _menuButtonIcon;
            set { SetProperty(ref _menuButtonIcon, value); }
        }

        public string CheckCallBackgroundColor
        {
            get => _checkCallBackgroundColor;
            set { SetProperty(ref _checkCallBackgroundColor, value); }
        }

        public string CheckCallButtonTextColor
        {
            get => _checkCallButtonTextColor;
            set { SetProperty(ref _checkCallButtonTextColor, value); }
        }

        public bool CheckCallVisibility
        {
            get => _checkCallVisibility;
            set { SetProperty(ref _checkCallVisibility, value); }
        }

        public DateTime NextCheckCall
        {
            get => _nextCheckCall;
            set { SetProperty(ref _nextCheckCall, value); }
        }

        /// <summary>
        /// Clears the stored multi-user pin, then recomputes every button on the main thread.
        /// SetContextSensitiveCallTypeButton sets MenuButtonIcon before its own visibility check
        /// reads it, and SetNextRefreshUICall schedules the next run of this method.
        /// </summary>
        private void RefreshUI()
        {
            ClearMultiUserPin();

            _device.BeginInvokeOnMainThread(() =>
            {
                SetPortalButtonVisibility();
                SetSearchForWorkButtonVisibility();
                SetServiceButtonVisibility();

                SetContextSensitiveCallTypeButton();
                SetNextRefreshUICall();
                SetMultiUserModeVisibility();

                _scheduleTourOperation.SetScheduleTourNotification();
            });
        }

        /// <summary>
        /// Only single-user mode shows the portal button, and only when the home menu lists it.
        /// </summary>
        private void SetPortalButtonVisibility()
        {
            PortalButtonVisibility = _configurationManager.AppUserMode != UserMode.Single
                ? false
                : _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.Portal);
        }

        /// <summary>
        /// async void, so RefreshUI moves on before this finishes; the visibility is set once any
        /// config fetch completes. Outside multi-user mode the button shows when the portal config
        /// grants any of the three search flags. A missing config at any level counts as no access.
        /// </summary>
        public async void SetSearchForWorkButtonVisibility()
        {
            await TryGetEmployeeConfigIfNeeded();

            SearchForWorkButtonVisibility = _configurationManager.AppUserMode == Settings.UserMode.Multi
                ? false
                : ((_configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Access?.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForWork) ?? false)
                    || (_configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Access?.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForEventWork) ?? false)
                    || (_configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Access?.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForDutyGiveAwayWork) ?? false));
        }

        /// <summary>
        /// Fetches the employee portal config only in single-user mode, only while
        /// TryGetEmployeePortalConfig is missing or true, and only when the last successful fetch
        /// is at least 24 hours old. Example: a fetch stored 30 hours ago is repeated; one stored 5
        /// hours ago is not. The finally block always clears the flag, so even a failed fetch is
        /// not retried until the flag is set true again.
        /// </summary>
        private async System.Threading.Tasks.Task TryGetEmployeeConfigIfNeeded()
        {
            if (_configurationManager.AppUserMode == UserMode.Single)
            {
                if (_applicationProperties?.ContainsKey("TryGetEmployeePortalConfig") == false || (bool)_applicationProperties?.GetValueForKeyWithDefault("TryGetEmployeePortalConfig", true, true))
                {
                    try
                    {
                        var portalCredentialExpiration = DateTime.UtcNow.AddHours(-24);
                        // Defaults to DateTime.MinValue, so the first eligible run always fetches.
                        var last24HoursAuthenticated = (DateTime)_applicationProperties?.GetValueForKeyWithDefault("EmployeePortalConfigExpireDt", DateTime.MinValue.ToUniversalTime(), true);

                        bool needToAuthenticateAgain = last24HoursAuthenticated <= portalCredentialExpiration;
                        if (needToAuthenticateAgain)
                        {
                            _activityIndicatorService.ShowLoading();
                            if (await _employeePortalWorkflow?.GetEmployeePortalConfig())
                            {
                                // Only a successful fetch records the time; a failed fetch leaves
                                // the old time in place.
                                _applicationProperties.SaveProperty("EmployeePortalConfigExpireDt", DateTime.UtcNow, true);
                            }
                        }
                    }
                    finally
                    {
                        _applicationProperties.SaveProperty("TryGetEmployeePortalConfig", false, true);
                        _activityIndicatorService.ShowLoading(false);
                    }
                }
            }
        }

        /// <summary>
        /// Both extra buttons need a home-menu entry, plus either multi-user mode or no stored call
        /// list.
        /// </summary>
        private void SetMultiUserModeVisibility()
        {
            CheckCallButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.CheckCall) && IsnPunchResponseDataEmpty();
            BookOffButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.ManualBookOff) && IsnPunchResponseDataEmpty();
        }

        /// <summary>
        /// True in multi-user mode, with no punch data, with no calls response, or with an empty
        /// call list.
        /// </summary>
        private bool IsnPunchResponseDataEmpty()
        {
            return
                _configurationManager.AppUserMode == UserMode.Multi
                || _configurationManager.PunchResponseData == null
                || (_configurationManager.PunchResponseData != null && (_configurationManager.PunchResponseData.DutyCallsReponse == null
                                                                        || !_configurationManager.PunchResponseData.DutyCallsReponse.callList.Any()));
        }

        /// <summary>
        /// Schedules one RefreshUI at the next pre, operational or post time of the nearest call.
        /// Only the time of day is compared. Example: a call time of 14:30 with now at 14:00 gives
        /// a 30-minute wait; a zero or negative difference schedules nothing. The infinite period
        /// makes the timer fire once, and each refresh schedules the next.
        /// </summary>
        private void SetNextRefreshUICall()
        {
            try
            {
                var latestCall = GetLatestCall();

                if (_timer != null)
                {
                    _timer = null;
                }

                // DateTime.MinValue from GetLatestCall means there is no future call, and the
                // timer field stays null.
                if (latestCall.Date != DateTime.MinValue.Date)
                {
                    TimeSpan howFarToWait = latestCall.TimeOfDay - DateTime.Now.TimeOfDay;
                    if (howFarToWait > TimeSpan.Zero)
                    {
                        _timer = new System.Threading.Timer(_ =>
                                RefreshUI(), null, howFarToWait, System.Threading.Timeout.InfiniteTimeSpan);
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("SetNextRefreshUICall=>: " + ex.Message);
                _loggingService.Debug("SetNextRefreshUICall=>: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Picks the call with the earliest postTime still in the future, then returns its first
        /// stage that has not passed. Example: pre 09:00, operational 09:15 and post 09:30 with now
        /// at 09:10 returns 09:15. No list or no future call returns DateTime.MinValue.
        /// </summary>
        private DateTime GetLatestCall()
        {
            if (_configurationManager?.PunchResponseData?.DutyCallsReponse?.callList != null)
            {
                var latestCall = _configurationManager?.PunchResponseData?.DutyCallsReponse?.callList
                .Where(callItem => callItem.postTime.ToUniversalTime() > DateTime.UtcNow).OrderBy(callItem => callItem.postTime).FirstOrDefault();

                if (latestCall != null)
                {
                    if (latestCall.preTime.ToUniversalTime() > DateTime.UtcNow)
                    {
                        return latestCall.preTime;
                    }
                    else if (latestCall.operationalTime.ToUniversalTime() > DateTime.UtcNow)
                    {
                        return latestCall.operationalTime;
                    }
                    else if (latestCall.postTime.ToUniversalTime() > DateTime.UtcNow)
                    {
                        return latestCall.postTime;
                    }
                }
                else
                {
                    return DateTime.MinValue;
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Chooses the main button. Multi-user mode, anyone not on duty, and a pending on-site
        /// book-on all get Book On. A pending check call gets the checkmark and its time. Otherwise
        /// the exit icon shows, labelled OffSite once a book-off call has an actual time and
        /// BookOff before that.
        /// </summary>
        private void SetContextSensitiveCallTypeButton()
        {
            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                SetupMenuButton("icon-enter2", _translator.GetValue($"BookOn"), false);
            }
            else if (_configurationManager.IsStillOnDuty == false || PreviousCallIsOnSite())
            {
                SetupMenuButton("icon-enter2", _translator.GetValue($"BookOn"), false);
            }
            else
            {
                var checkCallUiInfo = _checkCallUiService.GetCheckCallUiInfo();
                if (checkCallUiInfo.CallList != null)
                {
                    SetupMenuButton("icon-checkmark", _translator.GetValue($"CheckCall"), true);
                    SetupNextCheckCall(checkCallUiInfo);
                }
                else
                {
                    SetupMenuButton("icon-exit2", PreviousIsBookOff() ? _translator.GetValue("OffSite") : _translator.GetValue($"BookOff"), false);
                }
            }

            SetMenuButtonVisibility();
        }

        /// <summary>
        /// True once any BookOff call in the stored list has an actual time.
        /// </summary>
        private bool PreviousIsBookOff()
        {
            var bookOffCall = _configurationManager?.PunchResponseData?.DutyCallsReponse?.callList?
                              .FirstOrDefault(callItem => callItem.type == (int)CallType.BookOff && callItem.actualTime.HasValue);

            return bookOffCall != null;
        }

        /// <summary>
        /// True only when the list has both an OnSite and a BookOn call, now is no later than the
        /// BookOn postTime, and the BookOn call has no actual time yet. Example: an unstamped
        /// BookOn with postTime 08:00 and now at 07:50 gives true; at 08:05, or once the call is
        /// stamped, it gives false.
        /// </summary>
        private bool PreviousCallIsOnSite()
        {
            var callLists = _configurationManager?.PunchResponseData?.DutyCallsReponse?.callList;

            var onSiteCall = callLists?.FirstOrDefault(callItem => callItem.type == (int)CallType.OnSite);

            var bookOnCall = callLists?.FirstOrDefault(c => c.type == (int)CallType.BookOn);

            if (onSiteCall != null && bookOnCall != null)
            {
                var timeNowInUTC = DateTime.Now.ToUniversalTime();
                var timeNowInUTCIsBeforeBookOnPostTime = timeNowInUTC <= bookOnCall?.postTime.ToUniversalTime();

                if (timeNowInUTCIsBeforeBookOnPostTime)
                {
                    if (bookOnCall.actualTime is null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each icon maps to the home-menu entry that allows it; unknown icons fall back to the
        /// BookOn entry.
        /// </summary>
        private void SetMenuButtonVisibility()
        {
            switch (MenuButtonIcon)
            {
                case "icon-enter2":
                    MenuButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.BookOn);
                    break;

                case "icon-exit2":
                    MenuButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.ManualBookOff);
                    break;

                case "icon-checkmark":
                    MenuButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.CheckCall);
                    break;

                default:
                    MenuButtonVisibility = _configurationManager.Config.HomeScreenMenu.Contains(HomeScreenMenuItem.BookOn);
                    break;
            }
        }

        private void SetupMenuButton(string menuIcon, string menuText, bool isCheckCallVisible)
        {
            MenuButtonIcon = menuIcon;
            MenuButtonText = menuText;
            CheckCallVisibility = isCheckCallVisible;
        }

        /// <summary>
        /// Stores the check-call item so the next check-call punch can send it. The background is
        /// forced to white, and the text uses the call's colour unless that is null or "#00FFFFFF",
        /// in which case the theme's main colour is used.
        /// </summary>
        private void SetupNextCheckCall(CheckCallUiInfo checkCallUiInfo)
        {
            NextCheckCall = checkCallUiInfo.CallList.operationalTime.ToLocalTime();
            _callList = checkCallUiInfo.CallList;
            this.CheckCallBackgroundColor = "#FFFFFF";
            this.CheckCallButtonTextColor = checkCallUiInfo.CheckCallButtonColor != null && checkCallUiInfo.CheckCallButtonColor != "#00FFFFFF"
                                            ? checkCallUiInfo.CheckCallButtonColor
                                            : _configurationManager.Config.ThemeColours.Main;
        }

        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems; set
            { SetProperty(ref _toolBarItems, value); }
        }

        public bool CheckCallButtonVisibility
        {
            get => _checkCallButtonVisibility;
            set { SetProperty(ref _checkCallButtonVisibility, value); }
        }

        public bool BookOffButtonVisibility
        {
            get => _bookOffButtonVisibility;
            set { SetProperty(ref _bookOffButtonVisibility, value); }
        }

        public bool MenuButtonVisibility
        {
            get => _menuButtonVisibility;
            set { SetProperty(ref _menuButtonVisibility, value); }
        }

        public DelegateCommand CheckCallButtonCommand => _checkCallButtonCommand
            ?? (_checkCallButtonCommand = new DelegateCommand(CheckCallButtonTapped, () => { return !AlreadyHandlingTap; })
                .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Sets an explicit type so the dialog sends a check call whatever the main-button icon
        /// shows.
        /// </summary>
        private async void CheckCallButtonTapped()
        {
            AlreadyHandlingTap = true;
            SetRequestType(RequestType.CheckCall);
            await ShowCallDialog();
            AlreadyHandlingTap = false;
        }

        public DelegateCommand BookOffbuttonCommand => _bookOffbuttonCommand
            ?? (_bookOffbuttonCommand = new DelegateCommand(BookOffButtonTapped, () => { return !AlreadyHandlingTap; })
                .ObservesProperty(() => AlreadyHandlingTap));

        private async void BookOffButtonTapped()
        {
            AlreadyHandlingTap = true;
            SetRequestType(RequestType.BookOff);
            await ShowCallDialog();
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Asks only once: the first answer is stored under AllowService, and every later call
        /// returns it without prompting.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> AllowService()
        {
            var hasAllowServiceKey = _applicationProperties.ContainsKey("AllowService");

            var allowService = hasAllowServiceKey
                ? (bool)_applicationProperties.GetValueForKey("AllowService")
                : await ShowAllowServicePopup();

            if (!hasAllowServiceKey)
            {
                _applicationProperties.SaveProperty("AllowService", allowService, true);
            }
            return allowService;
        }

        private async System.Threading.Tasks.Task<bool> ShowAllowServicePopup()
        {
            return await _alertService.DisplayAlertAsync(
                        _translator.GetValue("ConfirmationRequired"),
                        _translator.GetValue("AllowServicePrompt"),
                        _translator.GetValue("Yes"),
                        _translator.GetValue("No"));
        }

        /// <summary>
        /// Processes a punch response. On success it decides service delivery (not multi-user,
        /// licensed, and allowed by the user) and flags photo book-on for navigation. For book-on
        /// it stamps and stores call data; for book-off outside multi-user mode it records the
        /// book-off. It then updates sync settings and saves all properties. An error result is
        /// returned unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task<OperationResult> HandlePunchResponse(OperationResult result, RequestType requestType)
        {
            var jsonResponseObject = (PunchResponseData)result.ResponseObject;

            _loggingService.Trace($"{nameof(HandlePunchResponse)}()=> Service Delivery Enabled : " +
                $"{jsonResponseObject.hasServiceDeliveryLicence} , Photobookon : {jsonResponseObject.hasEmployeePhotoBookOn}");

            if (!result.OperationDetail.IsError)
            {
                var isServiceDelivery = _configurationManager.AppUserMode != UserMode.Multi && jsonResponseObject.hasServiceDeliveryLicence;

                if (isServiceDelivery)
                {
                    // On iOS 13 and later, a half-second pause comes before the permission prompt.
                    if (_deviceInfo.GetSystemVersion().IsIOS13Plus())
                    {
                        await _task.Delay(500);
                    }
                    isServiceDelivery = await AllowService().ConfigureAwait(false);
                }

                // Either photo flag routes the caller to the photo uploader after this method
                // returns.
                var isPhotoBookOn = jsonResponseObject.hasEmployeePhotoBookOn || jsonResponseObject.hasIdCardPhotoBookOn;

                if (isPhotoBookOn)
                {
                    result.NavToPage = NavigateToPage.PhotoBookOn;
                }

                if (requestType == RequestType.BookOn)
                {
                    _applicationProperties.SaveProperty("ReadyToCallConfigAPI", true, true);
                    // In multi-user mode, call data is stored only for photo book-on.
                    // SavedActualTimeOnCallType must run first because it sets _callType and the
                    // overwrite flag that SavePunchResponseData reads.
                    if (_configurationManager.AppUserMode != UserMode.Multi || (isPhotoBookOn == true))
                    {
                        SavedActualTimeOnCallType(jsonResponseObject);
                        SavePunchResponseData(jsonResponseObject);
                    }
                    if (isServiceDelivery)
                    {
                        await _heartbeatOperation.RecordHeartbeat();

                        // The book-on time is saved as a Unix timestamp.
                        var bookOnTime = DateTime.UtcNow.ConvertToUnixTimestamp();
                        _applicationProperties.SaveProperty("BookOnUtcDateTime", bookOnTime, true);
                    }
                }
                else if (requestType == RequestType.BookOff && _configurationManager.AppUserMode != UserMode.Multi)
                {
                    SetupBookOff(jsonResponseObject);
                }

                Setup(isServiceDelivery, requestType);
                _applicationProperties.SaveAllProperties();
            }

            return result;
        }

        /// <summary>
        /// Stamps the current UTC time on the cached BookOff call when it exists and either there
        /// is no OffSite call or the BookOff is still unstamped before its post time. Otherwise it
        /// stamps the OffSite call, if there is one. The cached stamps are then copied into the new
        /// response, which replaces the stored punch data.
        /// </summary>
        private void SetupBookOff(PunchResponseData jsonResponseObject)
        {
            _checkCallNotification.CancelCheckCallTimer();

            var callLists = _configurationManager?.PunchResponseData?.DutyCallsReponse?.callList;

            if (callLists != null)
            {
                var bookOffCall = callLists.FirstOrDefault(callItem => callItem.type == (int)CallType.BookOff);
                var offSiteCall = callLists.FirstOrDefault(c => c.type == (int)CallType.OffSite);

                if (bookOffCall != null && (offSiteCall == null || (!bookOffCall.actualTime.HasValue && DateTime.UtcNow < bookOffCall.postTime.ToUniversalTime())))
                {
                    _callType = CallType.BookOff;
                    bookOffCall.actualTime = DateTime.UtcNow;
                }
                else if (offSiteCall != null)
                {
                    _callType = CallType.OffSite;
                    offSiteCall.actualTime = DateTime.UtcNow;
                }

                SavePreviousCallItemsIntoCurrentPunchData(jsonResponseObject, callLists);
            }

            // Saved even when no cached call list exists.
            _applicationProperties.SaveProperty("PunchResponseData", _jsonManager.SerializeToJson(jsonResponseObject), true);
        }

        /// <summary>
        /// Copies actual times by position, so it relies on the cached list holding the same calls
        /// in the same order. A new list longer than the cached one reaches an index past the
        /// cached list's end, and the indexer throws.
        /// </summary>
        private void SavePreviousCallItemsIntoCurrentPunchData(PunchResponseData jsonResponseObject, IList<CallList> callLists)
        {
            if (jsonResponseObject.DutyCallsReponse != null && jsonResponseObject.DutyCallsReponse.callList.Any())
            {
                for (int index = 0; index < jsonResponseObject.DutyCallsReponse.callList.Count; index++)
                {
                    jsonResponseObject.DutyCallsReponse.callList[index].actualTime = callLists[index].actualTime;
                }
            }
        }

        /// <summary>
        /// Decides which call a book-on stamps and records it in _callType. A late booking (now
        /// past the BookOn postTime) fills BookOn and OnSite with default times. A new OnSite call
        /// (none stamped in the cache, or a different id) is stamped now while its post time has
        /// not passed, and the next book-on may then overwrite stored data; after its post time,
        /// BookOn is stamped instead. Otherwise BookOn is stamped now.
        /// </summary>
        private void SavedActualTimeOnCallType(PunchResponseData jsonResponseObject)
        {
            var isLateBooking = false;

            var bookOnCallInResponse = jsonResponseObject?.DutyCallsReponse?.callList?.FirstOrDefault(callItem => callItem.type == (int)CallType.BookOn);
            if (bookOnCallInResponse != null)
            {
                // Example: a BookOn postTime of 08:00 with a punch at 08:10 counts as late.
                isLateBooking = DateTime.UtcNow > bookOnCallInResponse.postTime.ToUniversalTime();
            }

            var punchDataOnSiteCallInResponse = jsonResponseObject?.DutyCallsReponse?.callList.FirstOrDefault(callItem => callItem.type == (int)CallType.OnSite);
            var cachedOnSiteCall = _configurationManager?.PunchResponseData?.DutyCallsReponse?.callList?.FirstOrDefault(callItem => callItem.type == (int)CallType.OnSite && callItem.actualTime.HasValue);

            if (isLateBooking)
            {
                //The device is LTB
                SaveActualTime(jsonResponseObject, CallType.BookOn, true);
                SaveActualTime(jsonResponseObject, CallType.OnSite, true);
                _callType = CallType.Unknown;
            }
            else if ((cachedOnSiteCall == null && punchDataOnSiteCallInResponse != null)
             || (punchDataOnSiteCallInResponse != null && punchDataOnSiteCallInResponse.id != cachedOnSiteCall.id))
            {
                //The cached OnSite call is different from the ON Site call received.
                if (DateTime.UtcNow <= punchDataOnSiteCallInResponse.postTime.ToUniversalTime())
                {
                    SaveActualTime(jsonResponseObject, CallType.OnSite);
                    _applicationProperties.SaveProperty("NextBookOnOverWritePunchData", true, true);
                    _callType = CallType.OnSite;
                }
                else
                {
                    SaveActualTime(jsonResponseObject, CallType.BookOn);
                    _callType = CallType.BookOn;
                }
            }
            else
            {
                SaveActualTime(jsonResponseObject, CallType.BookOn);
                _callType = CallType.BookOn;
            }
        }

        /// <summary>
        /// Without the default flag, the call's actual time becomes now. With it, an actual time
        /// earlier than Constants.MINDATE_ONE_DAY is replaced by the operational time and any other
        /// value is kept. A null actual time compares false in the lifted comparison, so it stays
        /// null. Only the first call of the given type changes.
        /// </summary>
        private void SaveActualTime(PunchResponseData jsonResponseObject, CallType callType, bool toSaveDefaultTime = false)
        {
            var callList = jsonResponseObject?.DutyCallsReponse?.callList
                                    ?.FirstOrDefault(callItem => callItem.type == (int)callType);

            if (callList != null)
            {
                callList.actualTime = toSaveDefaultTime ? callList.actualTime < Constants.MINDATE_ONE_DAY ? callList.operationalTime : callList.actualTime : DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Keeps the stored punch data when it belongs to the same duty, unless this book-on
        /// follows an OnSite stamp that set NextBookOnOverWritePunchData; then the cached OnSite
        /// time moves into the new data before saving. Data for another duty, or with either DutyId
        /// null, replaces the stored copy.
        /// </summary>
        private void SavePunchResponseData(PunchResponseData jsonResponseObject)
        {
            var canSave = true;
            if (_applicationProperties.ContainsKey("PunchResponseData"))
            {
                var storedData = _jsonManager.DeserializeFromJson<PunchResponseData>((string)_applicationProperties.GetValueForKey("PunchResponseData"));

                if (storedData.DutyId != null && jsonResponseObject.DutyId != null && storedData.DutyId.Equals(jsonResponseObject.DutyId))
                {
                    if (_callType == CallType.BookOn && _applicationProperties.ContainsKey("NextBookOnOverWritePunchData") && (bool)_applicationProperties.GetValueForKey("NextBookOnOverWritePunchData"))
                    {
                        PassCachedOnSiteActualTimeToNewPunchData(storedData, jsonResponseObject);
                    }
                    else
                    {
                        canSave = false;
                    }
                }
            }

            if (canSave)
            {
                _applicationProperties.SaveProperty("PunchResponseData", _jsonManager.SerializeToJson(jsonResponseObject), true);
            }
        }

        /// <summary>
        /// Clears the overwrite flag even when the cached data has no OnSite call, so the flag
        /// applies to one book-on only.
        /// </summary>
        private void PassCachedOnSiteActualTimeToNewPunchData(PunchResponseData oldPunchData, PunchResponseData newPunchData)
        {
            var cachedOnSiteCall = oldPunchData?.DutyCallsReponse?.callList
                                    .FirstOrDefault(callItem => callItem.type == (int)CallType.OnSite);

            var currentOnSiteCall = newPunchData?.DutyCallsReponse?.callList
                                                       .FirstOrDefault(callItem => callItem.type == (int)CallType.OnSite);

            if (cachedOnSiteCall != null)
            {
                currentOnSiteCall.actualTime = cachedOnSiteCall.actualTime;
            }

            _applicationProperties.SaveProperty("NextBookOnOverWritePunchData", false, true);
        }

        /// <summary>
        /// Public wrapper that returns the workflow's result unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<OperationResult> GetAuthorizePortalCredentialsResult(string username, string password)
        {
            var result = await _searchForWorkWorkflow.AuthorizePortalCredentials(username, password).ConfigureAwait(true);
            return result;
        }

        /// <summary>
        /// Success stores the login time that lets CheckCanShowPortalCredentialsPopup skip the
        /// popup for a month. A null result or response shows a generic error. A failed login shows
        /// a message chosen by its reason, and for other reasons the operation's own error, if it
        /// has one. The loading indicator is hidden in every case.
        /// </summary>
        private async System.Threading.Tasks.Task ExecutePortalCredententialsWorkflow(string username, string password)
        {
            try
            {
                _activityIndicatorService.ShowLoading();
                OperationResult result = await GetAuthorizePortalCredentialsResult(username, password);

                if (result?.ResponseObject == null)
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("UnexpectedError"), null);
                    return;
                }

                var responseObject = (PortalLoginResult)result.ResponseObject;
                if (responseObject.IsSuccess)
                {
                    _applicationProperties.SaveProperty("PortalCredentialsExpireDt", DateTime.UtcNow, true);
                    await NavigateToSearchForWorkPage();
                }
                else
                {
                    if (responseObject.ReasonForFailure == LoginFailureEnum.NoPortalAccess)
                    {
                        await _alertService.DisplayAlertWithTitle(_translator.GetValue("NotAccessible"), null);
                    }
                    else if (responseObject.ReasonForFailure == LoginFailureEnum.Unknown)
                    {
                        var operationDetail = new OperationDetail(990, "Password is invalid. Please try again", string.Empty);
                        await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                    }
                    else if (result?.OperationDetail != null && result.OperationDetail.IsError)
                    {
                        await _alertService.DisplayAlertUsingErrorInfo(result.OperationDetail);
                    }
                }
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Runs a punch end to end. With loginOperationResult the request is skipped and the result
        /// is treated as a book-on. Otherwise the inputs are checked, padded and sent, either as a
        /// check call with the stored call list or as a duty punch. On success the popup closes,
        /// the response is handled and the screen refreshes. The finally block always releases the
        /// punch guard, hides loading, restarts the check-call timer and clears the Sin or Pin
        /// input, including after the early return for invalid input.
        /// </summary>
        private async System.Threading.Tasks.Task ExecutePunchUiWorkflow(string PIN, string SIN, RequestType requestType = RequestType.Unknown, bool overtSos = false, OperationResult loginOperationResult = null)
        {
            try
            {
                _alreadyExecutingPunch = true;
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                _loggingService.Debug($"The punch request started loginOperationResult is Null={loginOperationResult == null}");

                string siteIdNumber = SIN;
                string pIdNumber = PIN;
                OperationResult result = loginOperationResult;
                // Entering the duress code as the Sin turns any punch into an overt SOS, which
                // also skips input validation. The comparison uses the raw Sin before padding, so
                // the text must match exactly.
                if (_configurationManager.Config.DuressCode.ToString().Equals(SIN))
                {
                    overtSos = true;
                }

                if (loginOperationResult == null)
                {
                    if (!overtSos && UpdateUiForInputs(SIN, PIN))
                    {
                        await ShowPinSinErrorMessagesToUser();
                        return;
                    }

                    // A Pin or Sin shorter than the configured length goes through the
                    // leading-zero helpers; longer or equal values pass unchanged.
                    if (pIdNumber.Length < _configurationManager.Config.PinLength)
                    {
                        pIdNumber = pIdNumber.AddLeadingZeroInPin(_configurationManager.Config.PinLength);
                    }
                    if (siteIdNumber.Length < _configurationManager.Config.SinLength)
                    {
                        siteIdNumber = siteIdNumber.AddLeadingZeroInSin(_configurationManager.Config.SinLength);
                    }
                    _configurationManager.SetPreviousSiteConnectionInfo();
                    requestType = overtSos ? RequestType.Sos : requestType;
                    if (requestType == RequestType.CheckCall)
                    {
                        result = await _checkCallPunchWorkflow.PunchCheckCallAsync(siteIdNumber, pIdNumber, _callList).ConfigureAwait(true);
                    }
                    else
                    {
                        result = await _dutyPunchWorkflow.ExecutePunchRequest(siteIdNumber, pIdNumber, requestType, false, false).ConfigureAwait(true);
                    }
                }
                else
                {
                    requestType = RequestType.BookOn;
                }

                // Properties are saved before the error check, so whatever the workflows stored
                // persists even for failed punches.
                OperationDetail operationDetail = result.OperationDetail;

                _applicationProperties.SaveAllProperties();
                if (!operationDetail.IsError)
                {
                    await _popupNavigationWrapper.RemovePopupFromStackAsync();

                    if (requestType != RequestType.CheckCall)
                    {
                        result = await HandlePunchResponse(result, requestType);
                    }
                    else
                    {
                        _callType = CallType.CheckCall;
                        // A check call skips HandlePunchResponse; subscribers to
                        // "NeedToUpdateCallList" are told to refresh instead.
                        _messagingCenter.Send<HomePageViewModel, bool>(this, "NeedToUpdateCallList", true);
                    }

                    if (result.NavToPage == NavigateToPage.PhotoBookOn)
                    {
                        // The photo uploader replaces the stack, so the punch-workflow
                        // subscription is marked for removal when this page is left.
                        _toUnsubscribeUIWorkflow = true;
                        await NavigateToPhotoBookOn(((PunchResponseData)result.ResponseObject), pIdNumber);
                    }
                    RefreshUI();
                }

                if (loginOperationResult == null)
                {
                    // Only punches sent here show the result alert. A resumed login book-on
                    // instead shows a notification when the user is still on duty.
                    _alertService.CheckAndDisplayAlertIfError(operationDetail, true, overtSos, requestType == RequestType.CheckCall, _callType);
                }
                else
                {
                    if (_configurationManager.IsStillOnDuty)
                    {
                        await _alertService.DisplayNotification(_translator.GetValue("BookOnResumed"));
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("Operation canceled exception during punch request : " + ex.Message);
                _loggingService.Debug("Operation canceled exception during punch request : " + ex.StackTrace);
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"), null);
            }
            catch (Exception ex)
            {
                // Messages containing "rootpage" in any letter case are not logged, but the error
                // alert still shows.
                if (!ex.Message.ToLower().Contains("rootpage"))
                {
                    _loggingService.Warn("Exception during punch request : " + ex.Message);
                    _loggingService.Debug("Exception during punch request : " + ex.StackTrace);
                }
                var error = new OperationDetail(999, ex, string.Empty);
                await _alertService.DisplayAlertUsingErrorInfo(error);
            }
            finally
            {
                _alreadyExecutingPunch = false;
                _activityIndicatorService.ShowLoading(false);
                _checkCallNotification.SetupCheckcallNotificationTimer();
                ResetUiInputs();
                _loggingService.Trace("The punch request ended.");
            }
        }

        /// <summary>
        /// Multi-user mode clears the Pin and other modes clear the Sin.
        /// </summary>
        private void ResetUiInputs()
        {
            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                Pin = string.Empty;
            }
            else
            {
                Sin = string.Empty;
            }
        }

        /// <summary>
        /// Colours invalid fields and returns whether to block the punch. Any invalid field blocks
        /// it, except in an SOS request with a valid Pin. Example: SOS with a valid Pin and a
        /// malformed Sin goes ahead, while a book-on with the same input is blocked.
        /// </summary>
        private bool UpdateUiForInputs(string siteIdNumber, string pIdNumber)
        {
            bool isPinValid = pIdNumber.IsValidPin();
            bool isSinValid = siteIdNumber.IsValidSin(_configurationManager.Config.SinLength, _configurationManager.Config.DuressCode);
            bool showErrorMessage = false;
            if (!isPinValid)
            {
                PinTextColor = _configurationManager.Config.ThemeColours.InputError;
                PinPlaceHolderColor = _configurationManager.Config.ThemeColours.InputError;
            }
            if (!isSinValid)
            {
                SinTextColor = _configurationManager.Config.ThemeColours.InputError;
                SinPlaceHolderColor = _configurationManager.Config.ThemeColours.InputError;
            }

            if (!isPinValid || !isSinValid)
            {
                if (_requestType != RequestType.Sos || !pIdNumber.IsValidPin())
                {
                    showErrorMessage = true;
                }
            }

            return showErrorMessage;
        }

        /// <summary>
        /// Picks the error code by mode: 610 outside multi-user mode, 620 for SOS in multi-user
        /// mode, and 615 otherwise.
        /// </summary>
        private async System.Threading.Tasks.Task ShowPinSinErrorMessagesToUser()
        {
            string message = "App validation checks on entered sin/pin failed";
            var error = new OperationDetail(615, message, ErrorSource.App, string.Empty);
            if (_configurationManager.AppUserMode != UserMode.Multi)
            {
                error = new OperationDetail(610, message, ErrorSource.App, string.Empty);
            }
            else if (_requestType == RequestType.Sos)
            {
                error = new OperationDetail(620, message, ErrorSource.App, string.Empty);
            }

            await _alertService.DisplayAlertUsingErrorInfo(error);
        }

        /// <summary>
        /// Public entry point that runs the private punch workflow with the stored credentials and
        /// the current request type.
        /// </summary>
        public async void TestExecutePunchWorkflowUI()
        {
            await ExecutePunchUiWorkflow(_credentials.Pin, _credentials.Sin, _requestType);
        }

        /// <summary>
        /// Public entry point that reruns the main-button selection directly.
        /// </summary>
        public void TestHomePageContextButton()
        {
            SetContextSensitiveCallTypeButton();
        }
    }
}
