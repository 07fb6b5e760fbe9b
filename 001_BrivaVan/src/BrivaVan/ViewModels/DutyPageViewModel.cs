/*
 * Backs the duty page: it loads the grid items for the current site card on a background task,
 * shows them as IncidentTypes on the main thread, and routes taps to the briefing page, a
 * versioned feature page, site info or the more page. OnNavigatingTo creates data tables and
 * starts the load. OnNavigatedTo then chains the grid update onto that task, sets the sync button
 * from the app's sync status, subscribes to sync events, re-uploads cached form photos and usually
 * starts a background sync. Sync progress, failure and completion events switch the sync button
 * between a grey disabled state and the theme colour, and completion also reloads the grid.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    using Data;
    using Features.Briefing;
    using Interfaces;
    using Models;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Navigation;
    using Settings;
    using System;
    using BrivaVan.Features.Duty;
    using BrivaVan.Models.Briefing;
    using BrivaVan.Models.NonSync;
    using BrivaVan.Models.WebService;
    using BrivaVan.Utilities;

    public class DutyPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IDutyPageGridItemSourceGenerator _dutyPageGridItemSourceGenerator;
        /// <summary>
        /// The reference is taken once, in the constructor, and GetDutyPageItems reads the site
        /// card id from it. NavigateToBriefingPage reads the configuration manager's
        /// PunchResponseData afresh instead.
        /// </summary>
        private readonly PunchResponseData _punchResponseData;
        private readonly ICheckCallUiService _checkCallUiService;
        private readonly ILoggingService _loggingService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ISyncService _syncService;
        private readonly IAlertService _alertService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IVersionedClassNameProvider _versionedClassNameProvider;
        private readonly IApplicationSyncStatus _applicationSyncStatus;
        private readonly INetworkManager _networkManager;
        private readonly ISaveBriefingWorkflow _saveBriefingWorkflow;
        private readonly ITask _task;
        private readonly IFileUploadDownloadService _fileUploadDownloadService;
        private ObservableCollection<DutyPageGridItem> _incidentTypes;
        private DelegateCommand _siteInfoButtonTappedCommand;
        private DelegateCommand _gridItemTappedCommand;
        /// <summary>
        /// While this is true, the commands that observe AlreadyHandlingTap report that they cannot
        /// execute, so a second tap is ignored during a navigation.
        /// </summary>
        private bool _alreadyHandlingTap;
        private DutyPageGridItem _selectedItem;
        private DelegateCommand _moreTappedCommand;
        /// <summary>
        /// Replaced by every call to GetDutyPageItems, and null until OnNavigatingTo has run;
        /// SetDutyPageItemsInView attaches its continuation to whichever task is current.
        /// </summary>
        private Task _gridItemsTask;
        /// <summary>
        /// Written on a pool thread by the load task, and read on the main thread only after that
        /// task has completed without fault.
        /// </summary>
        private System.Collections.Generic.List<DutyPageGridItem> gridItems;
        private bool _isSyncButtonEnabled;
        private DelegateCommand _syncDbCommand;
        /// <summary>
        /// This grey marks the disabled sync button; the theme's main colour marks the enabled one.
        /// </summary>
        private string _syncButtonBackgroundColor = "#C4C0C0";  

        //Live Constructor
        [Unity.InjectionConstructor]
        public DutyPageViewModel(INavigationService navigationService,
            IDutyPageGridItemSourceGenerator dutyPageGridItemSourceGenerator, ICheckCallUiService checkCallUiService,
            IAlertService alertService, ILoggingService loggingService, IActivityIndicatorService activityIndicatorService,
            IConfigurationManager configurationManager, INetworkManager networkManager,
            IApplicationProperties applicationProperties, ISyncService syncService, IVersionedClassNameProvider versionedClassNameProvider,
            IApplicationSyncStatus applicationSyncStatus, ISaveBriefingWorkflow saveBriefingWorkflow, ITask task, IFileUploadDownloadService fileUploadDownloadService)
        {
            _navigationService = navigationService;
            _dutyPageGridItemSourceGenerator = dutyPageGridItemSourceGenerator;
            _checkCallUiService = checkCallUiService;
            _alertService = alertService;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
            _punchResponseData = configurationManager.PunchResponseData;
            _syncService = syncService;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _versionedClassNameProvider = versionedClassNameProvider;
            // The live constructor resolves the data service from the Xamarin.Forms
            // DependencyService, while the test constructor receives it as a parameter.
            _dataService = DependencyService.Get<IDataService>();
            _applicationSyncStatus = applicationSyncStatus;
            _networkManager = networkManager;
            _saveBriefingWorkflow = saveBriefingWorkflow;
            _task = task;
            _fileUploadDownloadService = fileUploadDownloadService;
        }

        //Test Constructor
        public DutyPageViewModel(INavigationService navigationService, IConfigurationManager configurationManager,
            IDutyPageGridItemSourceGenerator dutyPageGridItemSourceGenerator, ICheckCallUiService checkCallUiService,
            ILoggingService loggingService, ISyncService syncService, IAlertService alertService,
            ITranslator translator,
            IApplicationProperties applicationProperties,
            IActivityIndicatorService activityIndicatorService, IVersionedClassNameProvider versionedClassNameProvider,
            IXamarinFormsDeviceWrapper device, IApplicationSyncStatus applicationSyncStatus, INetworkManager networkManager,
            IDataService dataService, ISaveBriefingWorkflow saveBriefingWorkflow, ICredentials credentials,
            IJsonManager jsonManager, IDutyPunchWorkflow dutyPunchWorkflow, IHeartbeatOperation heartbeatOperation,
            ICheckCallPunchWorkflow checkCallPunchWorkflow, ITask task, IFileUploadDownloadService fileUploadDownloadService)
        {
            _navigationService = navigationService;
            _dutyPageGridItemSourceGenerator = dutyPageGridItemSourceGenerator;
            _checkCallUiService = checkCallUiService;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
            _punchResponseData = configurationManager.PunchResponseData;
            _syncService = syncService;
            _alertService = alertService;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _versionedClassNameProvider = versionedClassNameProvider;
            // Here the data service comes straight from the caller, so a test can supply its own
            // instance.
            _dataService = dataService;
            _applicationSyncStatus = applicationSyncStatus;
            _networkManager = networkManager;
            _saveBriefingWorkflow = saveBriefingWorkflow;
            _task = task;
            _fileUploadDownloadService = fileUploadDownloadService;
        }

        public ObservableCollection<DutyPageGridItem> IncidentTypes
        {
            get { return _incidentTypes; }
            set { SetProperty(ref _incidentTypes, value); }
        }

        public DelegateCommand SiteInfoButtonTappedCommand => _siteInfoButtonTappedCommand ?? (_siteInfoButtonTappedCommand = new DelegateCommand(NavigateToSiteInfoPage, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// The command cannot execute while AlreadyHandlingTap is true and re-checks whenever that
        /// property changes.
        /// </summary>
        public DelegateCommand GridItemTappedCommand => _gridItemTappedCommand ?? (_gridItemTappedCommand = new DelegateCommand(NavigateToGridItemPages, () => !AlreadyHandlingTap)).ObservesProperty(() => AlreadyHandlingTap);

        /// <summary>
        /// Private, but SetProperty still raises PropertyChanged, and that is what ObservesProperty
        /// listens for to re-evaluate the commands.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        /// <summary>
        /// Runs from GridItemTappedCommand. A briefing item goes through the network check in
        /// NavigateToBriefingPage. Any other item with NavigationInfo opens its page, resolved for
        /// the backend version. An item with neither does nothing, and the flag is still cleared.
        /// </summary>
        private async void NavigateToGridItemPages()
        {
            AlreadyHandlingTap = true;

            // SelectedItem is dereferenced without a check, so it must be set before this command
            // runs.
            if (SelectedItem.Type == ServiceType.Briefing)
            {
                // The indicator shown here is hidden again in the finally block of
                // NavigateToBriefingPage, whichever way that method exits. The delay goes through
                // ITask rather than Task.Delay.
                _activityIndicatorService.ShowLoading(true);
                await _task.Delay(500);
                await NavigateToBriefingPage();
            }
            else if (SelectedItem.NavigationInfo != null)
            {
                // BackendVersion is cast to string, so the stored value must be a string or null.
                var backendVersion = (string)_applicationProperties.GetValueForKey("BackendVersion");
                // The provider maps the item's page name in the BrivaVan.Views namespace to a view
                // name for this backend version, and navigation uses that name.
                var viewName = _versionedClassNameProvider.GetVersionedClassName(SelectedItem.NavigationInfo.PageName, "BrivaVan.Views", backendVersion);

                await _navigationService.NavigateAsync(viewName, SelectedItem.NavigationInfo.Parameters);
            }

            AlreadyHandlingTap = false;
        }
        
        /// <summary>
        /// Needs web access. If the daily occurrence book for the current duty id comes back
        /// without an error, it opens BriefingPage with that book as BriefingInfo. A returned error
        /// is shown as an alert, and no network access shows alert 715. A cancelled operation is
        /// only logged as a warning; any other exception propagates.
        /// </summary>
        private async Task NavigateToBriefingPage()
        {
            try
            {
                if (_networkManager.CanAccessWebservice())
                {
                    // int.Parse throws if DutyId is not numeric. The try block has no catch for
                    // that, so the exception leaves this method after the finally block hides the
                    // indicator.
                    var getResult = await _saveBriefingWorkflow
                            .RetrieveDOB(int.Parse(_configurationManager.PunchResponseData.DutyId)).ConfigureAwait(true);
                    if (!getResult.OperationDetail.IsError)
                    {
                        var parameters = new NavigationParameters
                        {
                          { "BriefingInfo", (DailyOccurrenceBookResponseModel)getResult.ResponseObject }
                        };
                        await _navigationService.NavigateAsync("BriefingPage", parameters);
                        return;
                    }
                    await _alertService.CheckAndDisplayAlertIfError(getResult.OperationDetail);
                    return;
                }

                await _alertService.DisplayAlertForCode(715);
            }
            catch(System.OperationCanceledException ex)
            {
                _loggingService.Warn("Operation canceled exception NavigateToBriefingPage " + ex.Message);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Unlike the grid and more handlers, this does not set AlreadyHandlingTap while
        /// navigating.
        /// </summary>
        private async void NavigateToSiteInfoPage()
        {
            _loggingService.Trace("Navigating to Site Info Page");
            await _navigationService.NavigateAsync("SiteInfoPage");
        }

        public DutyPageGridItem SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public DelegateCommand MoreTappedCommand => _moreTappedCommand ??
                                                    (_moreTappedCommand =
                                                        new DelegateCommand(ShowMoreItems,
                                                            () => !AlreadyHandlingTap));

        /// <summary>
        /// The flag is set before navigation and cleared only after NavigateAsync completes.
        /// </summary>
        private async void ShowMoreItems()
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace("Navigating to More Duty Page");
            await _navigationService.NavigateAsync("MoreDutyPage");
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// The added parameter goes to the page being navigated to. The sync handlers are removed
        /// here to match the subscription in OnNavigatedTo, so hidden pages do not react to sync
        /// events.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("UpdateAuditTourListPageUI", true);

            _applicationSyncStatus.TearDownEventHandlerForSync(
                OnSyncProgress,
                OnSyncFailed,
                OnSyncCompleted);
        }

        /// <summary>
        /// Relies on OnNavigatingTo having already started _gridItemsTask, since
        /// SetDutyPageItemsInView attaches a continuation to it.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _activityIndicatorService.ShowLoading(false);
            SetDutyPageItemsInView();
            SetInitialSyncButton();            
            _applicationSyncStatus.SetupEventHandlerForSync(
              OnSyncProgress,
              OnSyncFailed,
              OnSyncCompleted);
            ReuploadFormPhotos();
            // Example: parameters holding Page = "HomePage" skip the sync, while null parameters,
            // a missing key or any other page name start one.
            if (parameters == null || !parameters.ContainsKey("Page") || parameters.GetValue<string>("Page") != "HomePage")
            {
                StartSync();
            }
        }

        /// <summary>
        /// Each call replaces the previous task with a new load on the thread pool. The site card
        /// id is parsed from the punch data, so a non-numeric id faults the task.
        /// </summary>
        private void GetDutyPageItems()
        {
            _gridItemsTask = Task.Factory.StartNew(() =>
            {
                gridItems = _dutyPageGridItemSourceGenerator.GetDutyPageGridItems(int.Parse(_punchResponseData.SiteCardId), true);
            });
        }

        private void SetDutyPageItemsInView()
        {
            // The continuation runs once the task ends, whatever the outcome, but the grid changes
            // only on success. After a faulted load, IncidentTypes keeps its previous collection.
            _gridItemsTask.ContinueWith(t =>
            {
                if (t.IsCompleted && !t.IsFaulted)
                {
                    // This runs on a pool thread, so IncidentTypes is raised on the UI thread.
                    Device.BeginInvokeOnMainThread(UpdateDutyPageGridItems);
                }
            });
        }

        private void UpdateDutyPageGridItems()
        {
            // A new collection replaces the old one instead of the existing one being edited, so
            // the binding sees a single property change.
            IncidentTypes = new ObservableCollection<DutyPageGridItem>(gridItems);
        }

        /// <summary>
        /// Tables are created and the grid load is started before OnNavigatedTo, which depends on
        /// _gridItemsTask existing.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            _dataService.CreateFormsTables();
            _dataService.CreateRandomiseTourLocationTable();
            GetDutyPageItems();
        }
        /// <summary>
        /// Photos are read from the cache even when offline, but they are uploaded only if the web
        /// service can be reached. Each upload starts without being awaited, so several run at
        /// once. A photo leaves the cache only after its upload returns error code 0; any other
        /// result keeps it for the next visit.
        /// </summary>
        private void ReuploadFormPhotos()
        {
            System.Collections.Generic.IList<CachedFormPhoto> cachedFormPhotos = _dataService.GetCachedFormPhotos();
            if (_networkManager.CanAccessWebservice(false))
            {
                foreach (CachedFormPhoto photo in cachedFormPhotos)
                {
                    Task<OperationDetail> uploadTask = _fileUploadDownloadService.UploadFormPhoto(photo.SubmissionId, photo.PublishedId,
                                photo.SectionId, photo.FieldId, photo.ImageBytes);
                    // The callback runs after this upload finishes, possibly after OnNavigatedTo
                    // has returned. It deletes the photo by the same four keys used to upload it.
                    uploadTask.GetAwaiter().OnCompleted(() =>
                    {
                        if (uploadTask.Result.ErrorCode == 0)
                        {
                            _dataService.DeleteCachedFormPhoto(photo.SubmissionId, photo.PublishedId, photo.SectionId, photo.FieldId);
                        }
                    });
                }
            }
        }
        private void OnSyncCompleted(object sender, Models.SyncParams e)
        {
            // run refresh of data method here to update the data grid display
            // when sync is completed(this will only run when sync is being done via duty page sync button attached to this VM)
            GetDutyPageItems();
            // Must follow GetDutyPageItems so the continuation attaches to the new load task and
            // not the old one.
            SetDutyPageItemsInView();
            IsSyncButtonEnabled = true;
            // The button is re-enabled with the theme colour, as in OnSyncFailed.
            SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
        }

        public bool IsSyncButtonEnabled
        {
            get { return _isSyncButtonEnabled; }
            set { SetProperty(ref _isSyncButtonEnabled, value); }
        }
        public string SyncButtonBackgroundColor
        {
            get { return _syncButtonBackgroundColor; }
            set { SetProperty(ref _syncButtonBackgroundColor, value); }
        }

        private void OnSyncFailed(object sender, Exception e)
        {
            IsSyncButtonEnabled = true;
            SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
        }

        /// <summary>
        /// Each progress report keeps the button disabled and grey until a completion or failure
        /// event arrives.
        /// </summary>
        private void OnSyncProgress(object sender, string e)
        {
            IsSyncButtonEnabled = false;
            SyncButtonBackgroundColor = "#C4C0C0";
        }

        /// <summary>
        /// Also runs when the user taps sync. The same StartSync is called from OnNavigatedTo.
        /// </summary>
        public DelegateCommand SyncDbCommand => _syncDbCommand ??
                                                (_syncDbCommand =
                                          new DelegateCommand(StartSync,
                                          () => !AlreadyHandlingTap)).ObservesProperty(() => AlreadyHandlingTap);

        /// <summary>
        /// Skips starting when a sync is already running, but the finally still clears
        /// AlreadyHandlingTap on that early return. Otherwise it makes sure MustSync is stored as
        /// true and starts a background sync built from the current configuration.
        /// </summary>
        private void StartSync()
        {
            try
            {
                AlreadyHandlingTap = true;
                // Only start sync if the sync service is currently not running
                if (_syncService.IsSyncRunning) return;

                // Example: with no MustSync key, or a stored false, true is saved; with a stored
                // true, nothing is written.
                if (!_applicationProperties.ContainsKey("MustSync") || !(bool)_applicationProperties.GetValueForKey("MustSync"))
                {
                    _applicationProperties.SaveProperty("MustSync", true, true);
                }

                var syncParams = BaseSyncService.GetSyncParams(_configurationManager);
                // false is  passed when on- demand sync is initiated and not at the start of app.
                // when undertaking app start sync we display the syncing page whereas on demand sync is
                // our attempt to make the sync as non intrusive as possible.
                _syncService.StartBackgroundSync(syncParams, false);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }
        /// <summary>
        /// Reads the status kept on the App instance, so the button is right even if a sync started
        /// before this page subscribed to sync events. InProgress gives a disabled grey button; any
        /// other status gives an enabled button in the theme colour.
        /// </summary>
        private void SetInitialSyncButton()
        {
            var currentSyncStatus = ((App)Application.Current).CurrentSyncStatus;
            if (currentSyncStatus == SyncStatus.InProgress)
            {
                IsSyncButtonEnabled = false;
                SyncButtonBackgroundColor = "#C4C0C0";
            }
            else
            {
                IsSyncButtonEnabled = true;
                SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
            }
        }

    }

}
