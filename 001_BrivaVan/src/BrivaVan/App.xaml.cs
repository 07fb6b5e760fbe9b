namespace BrivaVan
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using DLToolkit.Forms.Controls;
    using Plugin.Connectivity;
    using Plugin.Connectivity.Abstractions;
    using Plugin.Multilingual;
    using Prism;
    using Prism.Ioc;
    using Prism.Unity;
    using BrivaVan.CustomControls;
    using BrivaVan.Data;
    using BrivaVan.Interfaces;
    using BrivaVan.Interfaces.Forms;
    using BrivaVan.Models;
    using BrivaVan.Models.WebService;
    using BrivaVan.Resources;
    using BrivaVan.Services;
    using BrivaVan.Settings;
    using BrivaVan.Utilities;
    using BrivaVan.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// App main
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The default application database file name.
        /// </summary>
        public const string DefaultAppDatabase = "data.db3";

        /// <summary>
        /// This static lock guards the failure counter and retry delay, which both the success and
        /// failure notifications change.
        /// </summary>
        private static object _thisLock = new object();

        /// <summary>
        /// The event that monitors the progress of our Sync operation.
        /// </summary>
        public event EventHandler<Exception> SyncFailed = (object sender, Exception e) => { };

        /// <summary>
        /// An event that monitors when our sync operation are completed.
        /// </summary>
        public event EventHandler<SyncParams> SyncCompleted = (object sender, SyncParams e) => { };

        /// <summary>
        /// An event to monitor the progress of our sync operation.
        /// </summary>
        public event EventHandler<string> SyncProgress = (object sender, string e) => { };

        /// <summary>
        /// Gets or sets the type of the current sync status..
        /// </summary>
        /// <value>
        /// The type of the current sync status..
        /// </value>
        public BrivaVan.Settings.SyncStatus CurrentSyncStatus { get; set; } = SyncStatus.Failed;

        public class RootPage : CustomNavigationPage
        {
            public RootPage()
            {
                // A dynamic resource lets the navigation style follow the theme when the resource
                // dictionary is replaced.
                SetDynamicResource(StyleProperty, "NavigationPageStyle");
            }
        }

        /// <summary>
        /// Gets or sets the default database path.
        /// </summary>
        /// <value>
        /// The default database path.
        /// </value>
        public static string DefaultDatabasePath { get; set; }

        /// <summary>
        /// Gets or sets the cancel token.
        /// </summary>
        /// <value>
        /// The cancel token.
        /// </value>
        public static int CancelToken { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        /// <param name="initializer">The initializer.</param>
        public App(IPlatformInitializer initializer = null)
            : base(initializer)
        {
        }

        public int ISimpleCommonContainer { get; private set; }

        private IApplicationProperties _applicationProperties;
        private ILoggingService _loggingService;
        private int _failedSyncCount;
        private const int MaxFailedSyncs = 4;
        private const int InitialReAttemptDelayInSeconds = 2;
        /// <summary>
        /// A delay of zero means no retry is scheduled.
        /// </summary>
        private int _reAttemptSyncDelayMilliseconds;

        /// <summary>
        /// Registers the app's services and the pages it navigates to by name.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            ContainerRegistrations.RegisterServices(containerRegistry);
            ContainerRegistrations.RegisterPages(containerRegistry);
            containerRegistry.RegisterForNavigation<RootPage>();
        }

        /// <summary>
        /// Called when [initialized].
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            FlowListView.Init();

            _loggingService = Container.Resolve<ILoggingService>();
            _applicationProperties = Container.Resolve<IApplicationProperties>();

            // The properties service must be resolved first, since both the flags set here and the
            // later steps read it.
            InitialiseAppProperties(_applicationProperties);

            this.InitializeConfigurationProperties();
            // This must run after InitializeConfigurationProperties because it reads LanguagesList
            // from the configuration manager.
            this.SetCurrentCultureInfo();
            this.SetDefaultColorsForToast();
            this.SetupConnectivityHandlers();
            this.SetEnableRotation(true);
        }

        /// <summary>
        /// Sets the enable rotation.
        /// </summary>
        private void SetEnableRotation(bool _enableLandScape)
        {
            var orientationHandler = DependencyService.Get<IOrientationHandler>();
            orientationHandler.EnableLandScape = _enableLandScape;

            if (!orientationHandler.EnableLandScape)
            {
                // Startup passes true, so the portrait branch is not taken then.
                if (orientationHandler.GetRequestedOrientation() == CurrentOrientation.LandScapeLeft || orientationHandler.GetRequestedOrientation() == CurrentOrientation.LandScapeRight)
                {
                    orientationHandler.ForcePortrait();
                }
            }
        }

        private void InitialiseAppProperties(IApplicationProperties applicationProperties)
        {
            // These two flags are reset on every launch. DateTimeDiffSecs is seeded only when
            // missing, so a stored offset survives restarts.
            applicationProperties.SaveProperty("IsThemeChanged", false, true);
            applicationProperties.SaveProperty("PortalConfigRefreshed", false, true);

            if (!applicationProperties.ContainsKey("DateTimeDiffSecs"))
            {
                applicationProperties.SaveProperty("DateTimeDiffSecs", (double)0, true);
            }
        }

        private void SetCurrentCultureInfo()
        {
            // Check whether this is a new app registration
            bool isRegistered = (bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false, true);

            var configManager = Container.Resolve<IConfigurationManager>();
            // A registered app always uses the stored DefaultLanguageCode. Otherwise the device
            // culture is used when its two-letter code is in LanguagesList; for example, device
            // fr-CA is used if a language has Code "fr". Failing that, the stored default is used.
            CrossMultilingual.Current.CurrentCultureInfo = (isRegistered == true)
                ? new CultureInfo((string)_applicationProperties.GetValueForKey("DefaultLanguageCode")) // use the language already in app properties file
                : (configManager.LanguagesList.Where(language => language.Code == CrossMultilingual.Current.DeviceCultureInfo.TwoLetterISOLanguageName).ToList().Count() > 0) // if supported language, use that
                    ? CrossMultilingual.Current.DeviceCultureInfo
                    : new CultureInfo((string)_applicationProperties.GetValueForKey("DefaultLanguageCode")); // use the stored default language

            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;

            // CrossMultilingual sets the language code in LanguageInfoService so
            // we need to cache it in app properties ...
            if (!isRegistered)
            {
                // Only an unregistered app overwrites the stored code, so the choice made above
                // becomes the default for later launches.
                this._applicationProperties.SaveProperty("DefaultLanguageCode", AppResources.Culture.TwoLetterISOLanguageName, true);
            }
        }

        /// <summary>
        /// Sets up the connectivity handlers.
        /// </summary>
        public void SetupConnectivityHandlers()
        {
            // Removing before adding keeps a single subscription if this public method is called
            // again. Removing a handler that is not attached does nothing.
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs connectivityChangedEventArgs)
        {
            // Check if we are connected to the network
            if (connectivityChangedEventArgs.IsConnected)
            {
                var configManager = Container.Resolve<IConfigurationManager>();

                // run background sync
                Container.Resolve<INetworkManager>().AttemptBackgroundSync(configManager, this._applicationProperties, false, true);
            }
        }

        private void SetDefaultColorsForToast()
        {
            _loggingService.Trace("SetDefaultColorsForToast()");

            // These are global defaults for every toast shown through UserDialogs.
            UserDialogs.ToastConfig.DefaultBackgroundColor = Xamarin.Forms.Color.Gray;
            UserDialogs.ToastConfig.DefaultMessageTextColor = Xamarin.Forms.Color.White;
        }

        /// <summary>
        /// Called when [start].
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            _loggingService.Debug("OnStart()");
            // SetInitialPage must finish before PerformPendingOperations. It checks the stored
            // AppVersion, which RunAppUpgradeChecker overwrites later in the pending workflow.
            await this.SetInitialPage(AppLifeCycleState.OnStart);
            // This is not awaited, so start-up returns once the first page is shown. The
            // temp-photo cleanup and data-retention check run only on this path.
            this.PerformPendingOperations(true);
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            _loggingService.Trace("OnResume()");

            // Load current app configuration
            await this.SetInitialPage(AppLifeCycleState.OnResume);

            // If Scanner or camera hasn't been opened and waiting for results,
            // run above activities that don't need to wait for scanning activity in completion
            if (!(bool)_applicationProperties.GetValueForKeyWithDefault("UsingCamera", false, true) &&
                !(bool)_applicationProperties.GetValueForKeyWithDefault("UsingNFCScanner", false, true))
            {
                this.PerformPendingOperations();
            }

            // Only the NFC flag is cleared after each resume. The camera flag is left as it is.
            _applicationProperties.SaveProperty("UsingNFCScanner", false, true);
        }

        private async Task PerformDelayedPendingOperation(int delayMilliSecs)
        {
            await Task.Delay(delayMilliSecs);
            PerformPendingOperations();
        }

        private async Task<OperationDetail> PerformPendingOperations(bool onStart = false)
        {
            _loggingService.Trace($"PerformPendingOperations {onStart}");

            // Temp photo files are cleared only on start, never on resume, because a resume can
            // return from the camera with a file still in use.
            if (onStart)
            {
                await FileExtensions.DeleteFilesContaining("incident_photos", "temp_");
                await FileExtensions.DeleteFilesContaining("tour_location_photos", "temp_");
            }

            var configManager = Container.Resolve<IConfigurationManager>();
            var networkManager = Container.Resolve<INetworkManager>();

            // Do not run sync operations if the user has not been registered yet.
            if (configManager.PunchResponseData == null || !networkManager.CanAccessWebservice(true))
            {
                return new OperationDetail(OperationDetailStatus.Success);
            }

            return await PerformPendingOperationsWorkflow(configManager, networkManager, onStart);
        }

        private async Task<OperationDetail> PerformPendingOperationsWorkflow(IConfigurationManager configManager, INetworkManager networkManager, bool onStart = false)
        {
            OperationDetail result = null;
            var osMethods = Container.Resolve<IOperatingSystemMethods>();
            // The upgrade check runs even for unregistered apps, so AppVersion is recorded from
            // the first pass that gets this far.
            var isUpgraded = RunAppUpgradeChecker(this._applicationProperties, osMethods);

            if ((bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false, true))
            {
                if (onStart)
                {
                    // Check if incoming login is a new login
                    await this.RunDataRetentionWorkflow();
                }

                // Check if SiteId is updated, clear Actual time
                if (isUpgraded)
                {
                    SetActualCallTimeToNull(configManager);
                }

                // Check for sync
                networkManager.AttemptBackgroundSync(configManager, this._applicationProperties, false, true);

                //  Upload all incident and tour photos from the application directories
                result = await Container.Resolve<IFileUploadDownloadService>().UploadPhotosFromDirectories().ConfigureAwait(false);
                var heartBeatOperation = Container.Resolve<IHeartbeatOperation>();

                var pushFormSubmission = Container.Resolve<IPushFormSubmission>();

                this.DeleteOldCachedTourLocations();

                this.SetupScheduleTour();

                OperationDetail heartBeatOperationDetail = this.SetupHeartbeat(heartBeatOperation);

                OperationDetail pushFormSubmissionOperationDetail = await RunPushPendingSubmissionToServer(pushFormSubmission);

                // A form-submission error takes precedence over a heartbeat error. Otherwise
                // Success replaces the photo upload result.
                result = pushFormSubmissionOperationDetail.IsError ? pushFormSubmissionOperationDetail
                                : (heartBeatOperationDetail.IsError ? heartBeatOperationDetail
                                : new OperationDetail(OperationDetailStatus.Success));
            }

            return result ?? new OperationDetail(OperationDetailStatus.Success);
        }

        private void SetActualCallTimeToNull(IConfigurationManager configurationManager)
        {
            PunchResponseData punchResponseData = configurationManager.PunchResponseData;

            List<CallList> callList = punchResponseData?.DutyCallsReponse?.callList;

            if (callList != null)
            {
                foreach (CallList call in callList)
                {
                    if (call.actualTime.HasValue)
                    {
                        call.actualTime = DateTime.MinValue;
                    }
                }
            }

            // The list is written back under the same key that IsAccessKeyExpired later
            // deserializes.
            var serializedPunchResponseData = Container.Resolve<IJsonManager>().SerializeToJson(punchResponseData);
            _applicationProperties.SaveProperty("PunchResponseData", serializedPunchResponseData, true);
        }

        private void DeleteOldCachedTourLocations()
        {
            DependencyService.Get<IDataService>().DeleteCachedTourLocation(false, Guid.Empty);
        }

        private void SetupScheduleTour()
        {
            this.Container.Resolve<IScheduleTourOperation>().SetScheduleTourNotification();
        }

        private async Task<OperationDetail> RunPushPendingSubmissionToServer(IPushFormSubmission pushFormSubmission)
        {
            try
            {
                await pushFormSubmission.PushPendingSubmissionsToServer(Guid.Empty, false).ConfigureAwait(false);
                return new OperationDetail(OperationDetailStatus.Success);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("Task was cancelled during operation of pushing form submission:  " + ex.Message + " ");
                return new OperationDetail(OperationDetailStatus.OperationCanceled, ex);
            }
            catch (Exception ex)
            {
                _loggingService.Trace("Database cached form submission table does not exist" + ex.Message);
                return new OperationDetail(OperationDetailStatus.TableDNE, ex);
            }
        }

        private OperationDetail SetupHeartbeat(IHeartbeatOperation heartbeatOperation)
        {
            try
            {
                heartbeatOperation.RecordHeartbeat();
                return new OperationDetail(OperationDetailStatus.Success);
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Trace("Task was cancelled during operation of RecordHeartbeat:  " + ex.Message + " ");
                return new OperationDetail(OperationDetailStatus.OperationCanceled, ex);
            }
            catch (Exception ex)
            {
                _loggingService.Trace("Database cached form submission table does not exist" + ex.Message);
                return new OperationDetail(OperationDetailStatus.TableDNE, ex);
            }
        }

        private async Task SetInitialPage(AppLifeCycleState appLifeCycleState)
        {
            // Retrieve the current config properties
            var configManager = Container.Resolve<IConfigurationManager>();
            Container.Resolve<ICredentials>();

            SetAppName();
            bool isRegistered = (bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false, true);

            // Get the authenticated flag from app properties, this flag is set whenever a user is successfully authenticated
            bool isTgUserAuthenticated = (bool)_applicationProperties.GetValueForKeyWithDefault("IsAuthenicated", false, true);

            var operatingSystemMethods = Container.Resolve<IOperatingSystemMethods>();

            // This is true only when a version is already stored and the version check passes. A
            // fresh install has no stored version, so the user is not marked authenticated here.
            if (this.IsNotFreshInstall(_applicationProperties, operatingSystemMethods))
            {
                // Authenticated flag must be retrieved here because it was deleted during app ugprade
                isTgUserAuthenticated = true;
                // The flag is saved so later launches read it without this check.
                this._applicationProperties.SaveProperty("IsAuthenicated", true, true);
            }

            // ConfigureAwait(true) resumes on the captured context, so the UI work that follows in
            // OnStart and OnResume stays there.
            await this.SetInitialPage(isRegistered, isTgUserAuthenticated, configManager, appLifeCycleState).ConfigureAwait(true);
        }

        private void SetAppName()
        {
            CurrentApp.Name = AppName.EmployeeApp;
        }

        private bool RunAppUpgradeChecker(IApplicationProperties applicationProperties, IOperatingSystemMethods operatingSystemMethods)
        {
            // Starting at true means an exception inside IsAppUpdated makes the caller treat the
            // launch as an upgrade.
            bool persistNewAppVersion = true;

            try
            {
                persistNewAppVersion = this.IsAppUpdated(applicationProperties, operatingSystemMethods);

                _loggingService.Trace($"RunAppUpgradeChecker()=> persistNewAppVersion={persistNewAppVersion}");

                if (persistNewAppVersion)
                {
                    // Update the 'AppVersion' of the newly updated app
                    string appVersion = operatingSystemMethods.GetVersionName();
                    // Once the current version is saved, later launches on the same version no
                    // longer count as upgrades.
                    applicationProperties.SaveProperty("AppVersion", appVersion, true);

                    // If the new app version has service delivery enabled, we have to make sure app syncs
                    var configManager = Container.Resolve<IConfigurationManager>();
                    if (configManager.IsServiceDeliveryEnabled == true)
                    {
                        // MustSync is saved before the sync is attempted, so the flag stays set if
                        // the sync fails. It is cleared only when a sync completes.
                        _applicationProperties.SaveProperty("MustSync", true, true);
                        Container.Resolve<INetworkManager>().AttemptBackgroundSync(configManager, this._applicationProperties, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.Debug(ex.StackTrace);
            }

            return persistNewAppVersion;
        }

        private bool IsAppUpdated(IApplicationProperties applicationProperties, IOperatingSystemMethods operatingSystemMethods)
        {
            var appVersion = operatingSystemMethods.GetVersionName();
            var persistAppVersion = (string)applicationProperties.GetValueForKeyWithDefault("AppVersion", string.Empty, true);

            return (appVersion.IsAppVersionGreaterThan(persistAppVersion) == 2);
        }

        /// <summary>
        /// This matches IsAppUpdated except that a missing or blank stored version returns false
        /// instead of being compared.
        /// </summary>
        private bool IsNotFreshInstall(IApplicationProperties applicationProperties, IOperatingSystemMethods operatingSystemMethods)
        {
            var appVersion = operatingSystemMethods.GetVersionName();
            var persistAppVersion = (string)applicationProperties.GetValueForKeyWithDefault("AppVersion", string.Empty, true);

            if (string.IsNullOrWhiteSpace(persistAppVersion))
            {
                return false;
            }

            return (appVersion.IsAppVersionGreaterThan(persistAppVersion) == 2);
        }

        private async Task<bool> RunDataRetentionWorkflow()
        {
            bool deleted = false;
            _loggingService.Trace("RunDataRentionWorkflow()");

            if (_applicationProperties.ContainsKey("BookOnUtcDateTime"))
            {
                DateTime lastSDBookOnDateTimeUTC = ((double)_applicationProperties.GetValueForKey("BookOnUtcDateTime")).ConvertFromUnixTimestamp();
                // The hours are truncated. For example, 120.9 hours gives 120, which is not over
                // the limit, while 121 hours clears the data.
                int numHrsAgoLastSdBookOn = (int)DateTimeOffset.UtcNow.Subtract(lastSDBookOnDateTimeUTC).TotalHours;

                var configurationManager = Container.Resolve<IConfigurationManager>();

                // Previous site files are deleted whenever a book-on time is stored, however
                // recent it is.
                await configurationManager.DeletePreviousSiteIdFiles();

                // If last book on was more than 5 days ago
                if (numHrsAgoLastSdBookOn > 120)
                {
                    // Delete current database files and download and upload files directory
                    // and login a new login is required
                    await configurationManager.DeleteCurrentDatabaseFile();
                    await configurationManager.DeleteUploadFiles();

                    deleted = true;
                }
            }

            return deleted;
        }

        /// <summary>
        /// Called when app enters background (sleep)
        /// </summary>
        protected override async void OnSleep()
        {
            base.OnSleep();

            _applicationProperties.SaveAllProperties();
        }

        private async Task SetInitialPage(bool isRegistered, bool isTgUserAuthenticated, IConfigurationManager configurationManager, AppLifeCycleState appLifeCycleState)
        {
            if (!isRegistered)
            {
                await this.SetRegistrationPageAsInitialPage(appLifeCycleState);
            }
            else
            {
                // LoginPage is the initial page after successful registration under normal user mode
                bool hasBeenNavigated = true;

                // Normal user mode, TG_User login is still required
                if (configurationManager.AppUserMode == UserMode.Normal)
                {
                    if (await NavigatingToLoginPage(configurationManager, appLifeCycleState))
                    {
                        return;
                    }
                }
                else
                {
                    // Multi user mode, (1) If no proof of presence operation yet is required (2) If app still has an ongoing TG_User login
                    if (false == (bool)_applicationProperties.GetValueForKeyWithDefault("HasSystemDialogDisplay", false, true)
                        || appLifeCycleState != AppLifeCycleState.OnResume)
                    {
                        // Multi user mode, at first run onStart, TG_User login is not yet required
                        // At subsequent run, TG_User login is required
                        if (isTgUserAuthenticated == false)
                        {
                            // An unauthenticated multi-user resume navigates nowhere and still
                            // returns below.
                            if (appLifeCycleState == AppLifeCycleState.OnStart)
                            {
                                // Login to TG_User first before system login, login to TG_User the first thing that can be done after app registration
                                await NavigationService.NavigateAsync(new Uri("app:///RootPage/RegistrationPage/ObnedorUserLoginPage", UriKind.Absolute));
                            }
                        }
                        else
                        {
                            if (configurationManager.AppUserMode == UserMode.Shared)
                            {
                                // Shared device must stay in TgUserLoginPage for further user action or after proof
                                // of presence ...
                                if (!await NavigatingToLoginPage(configurationManager, appLifeCycleState))
                                {
                                    hasBeenNavigated = false;
                                }
                            }
                            else
                            {
                                // If a proof of presence needs to be done, navigate to photo uploader page and run proof of presence
                                // so as soon as proof of presece is done user can access a work tour ...
                                if (await NavigatingToPhotoUploaderPageViaMultiUserMode(appLifeCycleState))
                                {
                                    return;
                                }

                                // Absolute URIs rebuild the stack from RootPage. On a non-iOS
                                // resume, HomePage is pushed onto the current stack instead.
                                if (appLifeCycleState != AppLifeCycleState.OnResume || Device.RuntimePlatform == "iOS")
                                {
                                    await NavigationService.NavigateAsync(new Uri("app:///RootPage/HomePage", UriKind.Absolute));
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync(new Uri("HomePage", UriKind.Relative));
                                }
                            }
                        }

                        // This is true unless the shared-device login check declined to navigate.
                        // In that case the resume and proof-of-presence checks below still apply.
                        if (hasBeenNavigated == true)
                        {
                            return;
                        }
                    }
                }

                // Check if OnResume, don't navigate to homepage, if a NFC or camera operation is going on and it's dealing with task
                // don't interrupt with navigation to proof of presence upload page
                if (appLifeCycleState == AppLifeCycleState.OnResume)
                {
                    return;
                }

                // Check perhaps is there an ongoing uploading and user cancels it, if so then check proof of presence
                HomePage.NewConfigFileCheckDone = false;

                if (await NavigatingToPhotoUploaderPage())
                {
                    return;
                }

                //// Navigate to the home page
                await NavigationService.NavigateAsync("RootPage/HomePage");
            }
        }

        private async Task<bool> NavigatingToLoginPage(IConfigurationManager configurationManager, AppLifeCycleState appLifeCycleState)
        {
            // Login is required when the user logged out, or when a shared device is no longer on
            // duty.
            if ((bool)_applicationProperties.GetValueForKeyWithDefault("UserIsLoggedOut", false, true) ||
                    (configurationManager.AppUserMode == UserMode.Shared && !configurationManager.IsStillOnDuty))
            {
                // Pending alerts and popups are cleared first so none stay over the login page.
                Container.Resolve<IAlertService>().CancelToken();
                await Container.Resolve<IPopupNavigationWrapper>().RemovePopupFromStackAsync();
                if (appLifeCycleState == AppLifeCycleState.OnResume)
                {
                    //// Load the login screen
                    _applicationProperties.SaveProperty("UserIsLoggedOut", true, true);

                    // On Android a resume pushes LoginPage onto the current stack. Elsewhere the
                    // absolute URI resets the stack.
                    if (Device.RuntimePlatform == "Android")
                    {
                        await NavigationService.NavigateAsync("LoginPage");
                        return true;
                    }
                }

                await NavigationService.NavigateAsync("app:///RootPage/LoginPage");
                return true;
            }

            return false;
        }

        private async Task SetRegistrationPageAsInitialPage(AppLifeCycleState appLifeCycleState)
        {
            // UWP shows registration on any lifecycle event. Other platforms do so only on start,
            // so a resume keeps the current page.
            if (Device.RuntimePlatform == "UWP")
            {
                await NavigationService.NavigateAsync("RootPage/RegistrationPage");
            }
            else
            {
                // If registration is not yet done, go to the site registration page OnStart of application
                if (appLifeCycleState == AppLifeCycleState.OnStart)
                {
                    await NavigationService.NavigateAsync("RootPage/RegistrationPage");
                }
            }
        }

        /// <summary>
        /// This runs the same proof-of-presence check without navigating.
        /// </summary>
        private async Task<bool> InProofOfPresence()
        {
            return await NavigatingToPhotoUploaderPage(false);
        }

        private async Task<bool> NavigatingToPhotoUploaderPage(bool doNavigation = true)
        {
            // A missing ProofOfPresenceDone key counts the same as done, so no navigation happens.
            if (_applicationProperties.ContainsKey("ProofOfPresenceDone") &&
                        (bool)_applicationProperties.GetValueForKey("ProofOfPresenceDone") == false)
            {
                // The photo uploader is chosen only when proof of presence is pending and the
                // check above returns true.
                if (!IsAccessKeyExpired())
                {
                    return false;
                }

                if (doNavigation)
                {
                    await NavigationService.NavigateAsync("RootPage/PhotosUploaderPage");
                }

                return true;
            }

            return false;
        }

        private async Task<bool> NavigatingToPhotoUploaderPageViaMultiUserMode(AppLifeCycleState appLifeCycleState)
        {
            if (_applicationProperties.ContainsKey("ProofOfPresenceDone") &&
                        (bool)_applicationProperties.GetValueForKey("ProofOfPresenceDone") == false)
            {
                if (!IsAccessKeyExpired())
                {
                    return false;
                }

                // On resume this reports true without navigating, so the caller returns and leaves
                // the current page in place.
                if (appLifeCycleState != AppLifeCycleState.OnResume)
                {
                    await NavigationService.NavigateAsync("RootPage/PhotosUploaderPage");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// This returns false when the stored token is empty or fails the expiry validator. It
        /// returns true when the token is present and valid, or when no PunchResponseData is stored
        /// at all.
        /// </summary>
        private bool IsAccessKeyExpired()
        {
            if (_applicationProperties.ContainsKey("PunchResponseData"))
            {
                var punchResponseData = Container.Resolve<IJsonManager>().DeserializeFromJson<PunchResponseData>((string)_applicationProperties.GetValueForKey("PunchResponseData"));
                if (string.IsNullOrEmpty(punchResponseData.ProofOfPresenceToken) ||
                            AccessKeyExpirationValidator.IsAccessExpired(punchResponseData.ProofOfPresenceToken))
                {
                    return false;
                }
            }

            return true;
        }

        private IConfigurationManager InitializeConfigurationProperties()
        {
            ConfigurationManager.ConfigFileName = "BrivaVan.BrivaVanConfig.json";

            var configurationManager = Container.Resolve<IConfigurationManager>();

            // If the application properties doesn't contain a 'BrivaVanConfig' key then launch the app using the configuration file
            if (!_applicationProperties.ContainsKey("BrivaVanConfig"))
            {
                string configurationJsonFile = FileReader.LoadFileToString("BrivaVan.BrivaVanConfig.json");
                configurationManager.SetBrivaVanConfig(configurationJsonFile);
            }

            // If the application has no 'LogoUrl' key, set the Logo Url
            if (!_applicationProperties.ContainsKey("LogoUrl"))
            {
                configurationManager.SetLogoUrl();
            }

            // Set Color Scheme
            var resourceDictionaryCreator = Container.Resolve<IResourceDictionaryCreator>();
            // The colour scheme is applied after the configuration is loaded.
            resourceDictionaryCreator.SetResourceDictionary();

            return configurationManager;
        }

        private void UpdateAppProperties(bool syncCompleted)
        {
            if (syncCompleted == true)
            {
                // Indicate Primary data sync completion, on subsequent data sync only obtained ids are used,
                // deletion, update and queries become safe and efficient
                if ((_applicationProperties.ContainsKey("PrimarySyncCompleted") &&
                            (bool)_applicationProperties.GetValueForKey("PrimarySyncCompleted")) == false)
                {
                    _applicationProperties.SaveProperty("PrimarySyncCompleted", true, true);
                }

                _applicationProperties.SaveProperty("MustSync", false, true);
                // Clearing this flag switches the next "Preparing" toast from the first-time
                // message to the regular one.
                _applicationProperties.SaveProperty("HasNeverBeenSynced", false, true);
                // store the backend version in app properties so that it doesn't have to do this long running operation
                // next time it starts
                this.AttemptObtainingBackendVersion();
            }
        }

        public void AttemptObtainingBackendVersion()
        {
            // This initial value stays, and is saved, only if the lookup throws before assigning.
            // A null or empty result is sent on but not saved.
            string backendVersion = "18.4.0";
            Task.Run(() =>
            {
                IDataService dataService = DependencyService.Get<IDataService>();
                backendVersion = dataService.GetBackendVersion();
            }
            ).ConfigureAwait(false).GetAwaiter().OnCompleted(() =>
            {
                if (!string.IsNullOrEmpty(backendVersion))
                {
                    this._applicationProperties.SaveProperty("BackendVersion", backendVersion, true);
                }

                MessagingCenter.Send(backendVersion, "UpdateBuildVersion");
            });
        }

        private void ResetFailedSyncStrategy()
        {
            lock (_thisLock)
            {
                _failedSyncCount = 0;
                _reAttemptSyncDelayMilliseconds = 0;
            }
        }

        /// <summary>
        /// Exponential backoff strategy:
        /// 1st resend attempt: 2^2=4 seconds
        /// 2nd resend attempt: 2^3=8 seconds
        /// 3rd resend attempt: 2^4=16 seconds
        /// 4th resend attempt: 2^5=32 seconds
        /// 5th resend attempt: Aborted
        /// </summary>
        private int UpdateSyncFailureCount()
        {
            lock (_thisLock)
            {
                // On the fifth consecutive failure the counter and delay go back to zero instead
                // of growing, so the caller sees 0 and schedules no further retry. The next
                // failure starts again at 4 seconds.
                if ((_failedSyncCount + 1) > MaxFailedSyncs)
                {
                    // Calling the reset while holding the lock works because Monitor locks are
                    // re-entrant on the same thread.
                    ResetFailedSyncStrategy();
                }
                else
                {
                    _failedSyncCount++;
                    // The delay is 2^(count+1) seconds: failure 1 gives 4000 ms, 2 gives 8000, 3
                    // gives 16000 and 4 gives 32000, matching the summary above.
                    _reAttemptSyncDelayMilliseconds = Convert.ToInt32(Math.Pow(InitialReAttemptDelayInSeconds, _failedSyncCount + 1) * 1000);
                }
            }

            // A return of 0 means the cap was reached and retrying stops. Any other value is the
            // attempt number just recorded.
            return _failedSyncCount;
        }

        /// <summary>
        /// Notifies the sync failed.
        /// </summary>
        /// <param name="e">The e.</param>
        public void NotifySyncFailed(Exception e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Display notification
                UpdateAppProperties(syncCompleted: false);
                IAlertService alertService = this.Container.Resolve<IAlertService>();
                ITranslator translator = this.Container.Resolve<ITranslator>();
                // Exponential backoff strategy
                int syncFailureCount = UpdateSyncFailureCount();
                // The "[n/4]" suffix appears only while retries remain. After the cap is reached
                // the toast shows only the failure text.
                string message = _failedSyncCount > 0 ? $"[{syncFailureCount}/{MaxFailedSyncs}]" : string.Empty;
                alertService.DisplayToast(translator.GetValue("SyncFailed") + " " + message, 6000);

                if (syncFailureCount > 0)
                {
                    // This is not awaited, so the main-thread callback returns at once. After the
                    // delay the whole pending-operations workflow runs again, not only the sync.
                    PerformDelayedPendingOperation(_reAttemptSyncDelayMilliseconds);
                }
            });
            // The event fires on the caller's thread, possibly before the queued main-thread block
            // has run. CurrentSyncStatus is updated after handlers run, so handlers still read the
            // previous status.
            SyncFailed?.Invoke(this, e);
            this.CurrentSyncStatus = SyncStatus.Failed;
        }

        /// <summary>
        /// Notifies the sync completed asynchronous.
        /// </summary>
        /// <param name="p">The p.</param>
        public void NotifySyncCompletedAsync(SyncParams p)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.UpdateAppProperties(syncCompleted: true);
                // A successful sync clears the backoff, so the next failure starts again at 4
                // seconds.
                ResetFailedSyncStrategy();
                //Display notification
                IAlertService alertService = this.Container.Resolve<IAlertService>();
                ITranslator translator = this.Container.Resolve<ITranslator>();
                alertService.DisplayToast(translator.GetValue("DataSyncCompleted"), 6000);
            });

            SyncCompleted?.Invoke(this, p);
            this.CurrentSyncStatus = SyncStatus.Completed;
        }

        /// <summary>
        /// Notifies the sync progress.
        /// </summary>
        /// <param name="progressString">The progress string.</param>
        public void NotifySyncProgress(string progressString)
        {
            ITranslator translator = this.Container.Resolve<ITranslator>();
            // Only progress text containing "Preparing" shows a toast. The exact string
            // "Preparing" shows the first-time message while HasNeverBeenSynced is missing or
            // true.
            if (progressString.Contains("Preparing"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IAlertService alertService = this.Container.Resolve<IAlertService>();
                    if (progressString == "Preparing")
                    {
                        if ((!_applicationProperties.ContainsKey("HasNeverBeenSynced") ||
                                    (bool)_applicationProperties.GetValueForKey("HasNeverBeenSynced")))
                        {
                            alertService.DisplayToast(translator.GetValue("FirstTimeDataSync"), 6000);
                        }
                        else
                        {
                            alertService.DisplayToast(translator.GetValue("DataSyncing"), 6000);
                        }
                    }
                    else
                    {
                        alertService.DisplayToast(translator.GetValue("DataSyncing"), 6000);
                    }
                });
            }

            SyncProgress?.Invoke(this, progressString);
            // Every progress call marks the status InProgress, including calls that show no toast.
            this.CurrentSyncStatus = SyncStatus.InProgress;
        }
    }
}
