/*
 * Application entry point that starts the app, keeps background data syncs going and reports how
 * they went. On start-up it registers the container services, seeds the stored properties, loads
 * the configuration and culture, and, on iPads, starts GPS listening. It also hooks connectivity
 * changes so that a regained connection starts a background sync. The lifecycle hooks navigate to
 * the registration page and run pending work, which clears expired data on start and then syncs.
 * The sync component reports back through the Notify methods. Those methods show toasts, update
 * the stored sync flags, raise the sync events, and retry failed syncs with a growing delay, all
 * through shared counters guarded by one lock.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DLToolkit.Forms.Controls;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Connectivity;
using Plugin.Multilingual;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using BrivaVan.CustomControls;
using BrivaVan.Models;
using BrivaVan.Utilities;
using BrivaVan.Settings;
using BrivaVan.Resources;
using BrivaVan.Services.LocationService;
using BrivaVan.Interfaces;
using IApplicationProperties = BrivaVan.Interfaces.IApplicationProperties;

namespace BrivaVan
{
    public partial class ManagerApp : PrismApplication
    {
        /// <summary>
        /// Retry policy: at most four failed syncs in a row each schedule a retry, and the delay
        /// grows from this base (see UpdateSyncFailureCount).
        /// </summary>
        const int MaxFailedSyncs = 4;
        const int InitialReAttemptDelayInSeconds = 2;
        /// <summary>
        /// Resolved from the container in OnInitialized; every later lifecycle hook and Notify
        /// method relies on these being set.
        /// </summary>
        IApplicationProperties _applicationProperties;
        ILoggingService _loggingService;
        /// <summary>
        /// Shared retry state, read and written under _thisLock by ResetFailedSyncStrategy and
        /// UpdateSyncFailureCount.
        /// </summary>
        int _failedSyncCount;
        int _reAttemptSyncDelayMilliseconds = 0;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never finds a null delegate even
        /// with no subscribers.
        /// </summary>
        public event EventHandler<Exception> SyncFailed = (a, b) => { };
        public event EventHandler<SyncParams> SyncCompleted = (a, b) => { };
        public event EventHandler<string> SyncProgress = (a, b) => { };
        public const string DefaultAppDatabase = "data.db3";
        public static string DefaultDatabasePath { get; set; }
        public static int CancelToken { get; set; }
        /// <summary>
        /// Starts as Failed and changes only when one of the Notify methods runs.
        /// </summary>
        public SyncStatus CurrentSyncStatus { get; set; } = SyncStatus.Failed;

        /// <summary>
        /// The platform initializer, if given, is passed to Prism so platform projects can add
        /// their own registrations.
        /// </summary>
        public ManagerApp(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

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
        /// Order matters: the fields must be resolved before the property, configuration and
        /// culture helpers run, because those helpers read them. The method is async void, so Prism
        /// does not wait for the GPS start before carrying on.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            DLToolkit.Forms.Controls.FlowListView.Init(); //required for FlowListView to work. Initalize it once per instance

            _applicationProperties = Container.Resolve<IApplicationProperties>();
            _loggingService = Container.Resolve<ILoggingService>();

            // Seeds the stored properties before the configuration and culture steps read from the
            // same store.
            InitialiseAppProperties(_applicationProperties);
            InitializeConfigurationProperties();
            SetCurrentCultureInfo();
            // Must run after _loggingService is resolved, since it traces.
            SetDefaultColorsForToast();

            await StartGpsForiPad();
            // Connectivity handlers are attached only after GPS start-up has been awaited.
            SetupConnectivityHandlers();
            SetEnableRotation(true);
        }

        /// <summary>
        /// When landscape is disabled, a request for Portrait or LandScapeRight is forced back to
        /// portrait; when enabled, only the flag is set.
        /// </summary>
        private void SetEnableRotation(bool _enableLandScape) 
        {
            IOrientationHandler _orientationHandler = DependencyService.Get<IOrientationHandler>();
            _orientationHandler.EnableLandScape = _enableLandScape;
            if (!_orientationHandler.EnableLandScape) {
                if (_orientationHandler.GetRequestedOrientation() == CurrentOrientation.Portrait ||
                    _orientationHandler.GetRequestedOrientation() == CurrentOrientation.LandScapeRight) {
                    _orientationHandler.ForcePortrait();
                }
            }
        }

        private void InitialiseAppProperties(IApplicationProperties applicationProperties)
        {
            // Reset to false on every launch, unlike DateTimeDiffSecs below, which is seeded only
            // when absent.
            applicationProperties.SaveProperty("IsThemeChanged", false, true);

            if (!applicationProperties.ContainsKey("DateTimeDiffSecs"))
            {
                //This is the difference between the server and the device datetime in seconds. e.g, 60 means the server is 60 sec ahead of device
                applicationProperties.SaveProperty("DateTimeDiffSecs", 0.0, isFlushRequired: true);
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if this public
        /// method is called more than once.
        /// </summary>
        public void SetupConnectivityHandlers()
        {
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityHandler;
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityHandler;
        }

        private void SetCurrentCultureInfo()
        {
            // A missing IsRegistered key counts as not registered.
            bool registered = (bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false, true);

            // A registered user gets the culture from the stored DefaultLanguageCode, for example
            // "fr"; an unregistered user gets the device culture.
            CrossMultilingual.Current.CurrentCultureInfo = registered ?
                                                           new System.Globalization.CultureInfo((string)_applicationProperties.GetValueForKey("DefaultLanguageCode")) :
                                                           CrossMultilingual.Current.DeviceCultureInfo;

            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;

            // Stores the two-letter code of the device culture, so the value is there to rebuild
            // the culture once the user is registered.
            if (!registered)
            {
                _applicationProperties.SaveProperty("DefaultLanguageCode", AppResources.Culture.TwoLetterISOLanguageName, isFlushRequired: true);
            }
        }

        /// <summary>
        /// Only a change to connected starts a sync; losing the connection does nothing here.
        /// </summary>
        private void ConnectivityHandler(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs connectivityChangedEventArgs)
        {
            if (connectivityChangedEventArgs.IsConnected)
            {
                IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();
                INetworkManager networkManager = Container.Resolve<INetworkManager>();

                networkManager.AttemptBackgroundSync(configurationManager, _applicationProperties,
                    showToast: false,
                    checkForNetworkAccess: true
                );
            }
        }

        /// <summary>
        /// Runs only on iOS tablets; GPS listening starts only if the location status check reports
        /// no error.
        /// </summary>
        async Task StartGpsForiPad()
        {

            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.iOS)
            {
                _loggingService.Trace("StartGpsForiPad()");

                LocationProvider locationProvider = Container.Resolve<LocationProvider>();

                IGeolocator locator = CrossGeolocator.Current;

                var locationStatus = await locationProvider.ValidateLocationStatus(locator);
                
                if (!locationStatus.IsError)
                {
                    // 10000 ticks is one millisecond as the minimum time between updates, 50 is
                    // the minimum distance in metres, and heading is not included.
                    await locator.StartListeningAsync(TimeSpan.FromTicks(10000), 50, false);
                }
            }
        }

        void SetDefaultColorsForToast()
        {
            _loggingService.Trace("SetDefaultColorsForToast()");
            // Xamarin.Forms colours are converted to System.Drawing colours, which the toast
            // configuration expects.
            Acr.UserDialogs.ToastConfig.DefaultBackgroundColor = (System.Drawing.Color)Color.Gray;
            Acr.UserDialogs.ToastConfig.DefaultMessageTextColor = (System.Drawing.Color)Color.White;
        }

        /// <summary>
        /// Navigation is awaited first so the registration page is in place before pending
        /// operations start syncing.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            
            _loggingService.Debug("OnStart()");

            await NavigateToLoginPage(AppLifeCycleState.OnStart);

            PerformPendingOperations(true); //not ideal to have async running like this but it works.
        }

        /// <summary>
        /// Pending operations are skipped while UsingCamera is set, so returning from the camera
        /// does not start a sync.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            _loggingService.Trace("OnResume()");

            if(!(bool)_applicationProperties.GetValueForKeyWithDefault("UsingCamera", false, true))
            {
                PerformPendingOperations();
            }
        }

        /// <summary>
        /// Retry path used by NotifySyncFailed: waits the back-off delay, then re-runs the same
        /// pending-operation check.
        /// </summary>
        private async Task PerformDelayedPendingOperation(int delayMilliSecs)
        {
            await Task.Delay(delayMilliSecs);
            PerformPendingOperations();
        }

        /// <summary>
        /// Nothing is done when site details have not been loaded yet or the web service cannot be
        /// reached; in both cases the result is NoDataSyncRequired.
        /// </summary>
        private async Task<OperationDetail> PerformPendingOperations(bool onStart = false)
        {
            _loggingService.Trace($"PerformPendingOperations {onStart}");

            IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();
            INetworkManager networkManager = Container.Resolve<INetworkManager>();

            if (configurationManager.SiteDetailsResponseData == null || !networkManager.CanAccessWebservice(true))
            {
                return new OperationDetail(OperationOutcomeType.NoDataSyncRequired);
            }

            return await PerformPendingOperationsWorkflow(configurationManager, networkManager, onStart);
        }

        /// <summary>
        /// Only registered users are synced. On start the expired-login cleanup is awaited first,
        /// so stale data is deleted before the sync begins.
        /// </summary>
        private async Task<OperationDetail> PerformPendingOperationsWorkflow(IConfigurationManager configManager, INetworkManager networkManager, bool onStart = false)
        {
            OperationDetail result = null;

            if ((bool)_applicationProperties.GetValueForKeyWithDefault("IsRegistered", false, true))
            {
                if (onStart) await RunDataRetentionWorkflow(); //it is entirely possible that user can be logged in and not use app for more than authToken expiration date. So clear them.

                networkManager.AttemptBackgroundSync(configManager, _applicationProperties,
                    showToast: false,
                    checkForNetworkAccess: true
                );
            }

            // result is never assigned above, so this always returns NoDataSyncRequired; the sync
            // outcome comes back later through the Notify methods.
            return result ?? new OperationDetail(OperationOutcomeType.NoDataSyncRequired);
        }

        /// <summary>
        /// The app name is set on every platform, but navigation happens only on iOS and Android.
        /// </summary>
        private async Task NavigateToLoginPage(AppLifeCycleState appLifeCycleState)
        {
            IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();

            SetAppName();

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                await NavigationService.NavigateAsync("RootPage/RegistrationPageLocationManager");
            }
        }

        private void SetAppName()
        {
            BrivaVan.Settings.CurrentApp.Name = AppName.ManagerApp;
        }

        /// <summary>
        /// A version is persisted only when IsAppVersionGreaterThan returns 2 for the current
        /// version against the stored one; an empty stored version is the default on first run. If
        /// an exception is thrown before that comparison, the method still returns true.
        /// </summary>
        private bool RunAppUpgradeChecker(IApplicationProperties applicationProperties, IOperatingSystemMethods operatingSystemMethods)
        {
            bool persistNewAppVersion = true;

            try
            {
                string appVersion = operatingSystemMethods.GetVersionName();
                string previousAppVersion = (string)applicationProperties.GetValueForKeyWithDefault("AppVersion", string.Empty, isFlushRequired: true);
                persistNewAppVersion = appVersion.IsAppVersionGreaterThan(previousAppVersion) == 2;

                _loggingService.Trace($"RunAppUpgradeChecker()=> persistNewAppVersion={persistNewAppVersion}");

                if (persistNewAppVersion)
                {
                    applicationProperties.SaveProperty("AppVersion", appVersion, isFlushRequired: true);

                    IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();

                    if (configurationManager.IsManagerSiteTreeEnabled)
                    {
                        // MustSync is saved before the sync starts, so it stays set until
                        // UpdateAppProperties(true) clears it after a successful sync.
                        _applicationProperties.SaveProperty("MustSync", true, isFlushRequired: true);
                        Container.Resolve<INetworkManager>().AttemptBackgroundSync(configurationManager, _applicationProperties,
                            showToast: true,
                            checkForNetworkAccess: true
                        );
                    }
                }
            }
            catch (Exception e)
            {
                _loggingService.Debug(e.StackTrace);
            }

            return persistNewAppVersion;
        }

        /// <summary>
        /// Returns true only when the stored auth has expired, after the database, upload and
        /// previous site-id files have all been deleted in that order.
        /// </summary>
        private async Task<bool> RunDataRetentionWorkflow()
        {
            bool loginExpired = false;

            _loggingService.Trace($"RunDataRentionWorkflow()");

            IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();

            if (configurationManager.IsUserAuthExpired())
            {
                await configurationManager.DeleteCurrentDatabaseFile();
                await configurationManager.DeleteUploadFiles();
                await configurationManager.DeletePreviousSiteIdFiles();
                
                loginExpired = true;
            }

            return loginExpired;
        }

        /// <summary>
        /// Flushes every stored property when the app goes to the background.
        /// </summary>
        protected override async void OnSleep()
        {
            base.OnSleep();

            _applicationProperties.SaveAllProperties();
        }

        private IConfigurationManager InitializeConfigurationProperties()
        {
            // The file name is set before the manager is resolved, so the resolved instance sees
            // it.
            ConfigurationManager.ConfigFileName = "BrivaVan.BrivaVanConfig.json";
            IConfigurationManager configurationManager = Container.Resolve<IConfigurationManager>();

            // The embedded JSON config is loaded only when no BrivaVanConfig key is stored yet;
            // the logo URL is likewise set only once.
            if (!_applicationProperties.ContainsKey("BrivaVanConfig"))
            {
                string brivaVanConfig = FileReader.LoadFileToString("BrivaVan.BrivaVanConfig.json");
                configurationManager.SetBrivaVanConfig(brivaVanConfig);
            }

            if (!_applicationProperties.ContainsKey("LogoUrl"))
            {
                configurationManager.SetLogoUrl();
            }

            // The resource dictionary is built after the configuration is in place.
            Container.Resolve<IResourceDictionaryCreator>().SetResourceDictionary();

            return configurationManager;
        }

        /// <summary>
        /// Static, so one lock is shared by all ManagerApp instances.
        /// </summary>
        static object _thisLock = new object();
        /// <summary>
        /// With false this does nothing; with true it marks the first sync as done once and clears
        /// MustSync and HasNeverBeenSynced.
        /// </summary>
        private void UpdateAppProperties(bool syncCompleted)
        {
            if (syncCompleted)
            {
                bool primarySyncCompleted = _applicationProperties.ContainsKey("PrimarySyncCompleted") ?
                                            (bool)_applicationProperties.GetValueForKey("PrimarySyncCompleted") : false;

                if (!primarySyncCompleted)
                {
                    _applicationProperties.SaveProperty("PrimarySyncCompleted", value: true, isFlushRequired: true);
                }
                _applicationProperties.SaveProperty("MustSync", false, true);
                _applicationProperties.SaveProperty("HasNeverBeenSynced", false, true);
            }
        }

        void ResetFailedSyncStrategy()
        {

            lock (_thisLock)
            {
                _failedSyncCount = 0;
                _reAttemptSyncDelayMilliseconds = 0;
            }
        }

        /// <summary>
        /// Each failure raises the count and sets the delay to 2^(count+1) seconds: failures 1 to 4
        /// give 4000, 8000, 16000 and 32000 ms. A fifth failure resets both values to zero and
        /// returns 0, so no retry is scheduled and the cycle starts again.
        /// </summary>
        int UpdateSyncFailureCount()
        {

            lock (_thisLock)
            {
                if (_failedSyncCount + 1 <= MaxFailedSyncs)
                {
                    _failedSyncCount++;
                    _reAttemptSyncDelayMilliseconds = Convert.ToInt32(Math.Pow(InitialReAttemptDelayInSeconds, _failedSyncCount + 1) * 1000);
                }
                else
                {
                    ResetFailedSyncStrategy();
                }
            }
            return _failedSyncCount;
        }

        /// <summary>
        /// The UI work is queued to the main thread, while the event and status are set on the
        /// calling thread without waiting for that queued work.
        /// </summary>
        public void NotifySyncFailed(Exception e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateAppProperties(false);

                IAlertService alertService = Container.Resolve<IAlertService>();
                ITranslator translator = Container.Resolve<ITranslator>();

                int syncFailedCount = UpdateSyncFailureCount();

                // The "[n/4]" suffix appears only while a retry is pending; after the reset it is
                // empty.
                string syncFailedCountString = _failedSyncCount > 0 ?
                                                $"[{syncFailedCount}/{MaxFailedSyncs}]" :
                                                string.Empty;

                alertService.DisplayToast($"{translator.GetValue("SyncFailed")} {syncFailedCountString}", 6000); //must run on main thread

                if(syncFailedCount > 0)
                {
                    // Not awaited: the retry runs in the background after the delay while the main
                    // thread carries on.
                    PerformDelayedPendingOperation(_reAttemptSyncDelayMilliseconds);
                }
            });
            SyncFailed?.Invoke(this, e);
            CurrentSyncStatus = SyncStatus.Failed;
        }

        /// <summary>
        /// A success clears the retry counters, so the next failure starts again at the 4-second
        /// delay.
        /// </summary>
        public void NotifySyncCompletedAsync(SyncParams p)
        {
            Device.BeginInvokeOnMainThread(() =>
            {   
                UpdateAppProperties(true);
                ResetFailedSyncStrategy();

                IAlertService alertService = Container.Resolve<IAlertService>();
                ITranslator translator = Container.Resolve<ITranslator>();

                alertService.DisplayToast(translator.GetValue("DataSyncCompleted"), 6000); //must run on main thread
            });
            SyncCompleted?.Invoke(this, p);
            CurrentSyncStatus = SyncStatus.Completed;
        }

        /// <summary>
        /// A toast is shown for any progress text containing "Preparing". The event is raised and
        /// the status set to InProgress for every progress string.
        /// </summary>
        public void NotifySyncProgress(string progressString)
        {
            ITranslator translator = Container.Resolve<ITranslator>();

            if (progressString.Contains("Preparing"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IAlertService alertService = Container.Resolve<IAlertService>();

                    if (progressString == "Preparing")
                    {
                        // A missing HasNeverBeenSynced key counts as never synced, so the
                        // first-time message shows until a successful sync stores false.
                        if (!_applicationProperties.ContainsKey("HasNeverBeenSynced") || (bool)_applicationProperties.GetValueForKey("HasNeverBeenSynced"))
                        {
                            alertService.DisplayToast(translator.GetValue("FirstTimeDataSync"), 6000); //must run on main thread
                        }
                        else
                        {
                            alertService.DisplayToast(translator.GetValue("DataSyncing"), 6000); //must run on main thread
                        }
                    }
                    else
                    {
                        alertService.DisplayToast(translator.GetValue("DataSyncing"), 6000); //must run on main thread
                    }
                });
            }

            SyncProgress?.Invoke(this, progressString);
            CurrentSyncStatus = SyncStatus.InProgress;
        }

        /// <summary>
        /// Navigation root registered by name in RegisterTypes; its style is applied as a dynamic
        /// resource, so it tracks changes made when the resource dictionary is rebuilt.
        /// </summary>
        public class RootPage: ManagerAppCustomNavigationPage
        {
            public RootPage()
            {
                SetDynamicResource(StyleProperty, "ManagerAppCustomNavigationPageStyle");
            }
        }
    }
}
