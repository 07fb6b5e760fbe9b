/*
 * View model for a briefing screen that shows a list of daily occurrence entries and lets the user
 * confirm the briefing. Navigation parameters choose the mode. "BriefingInfo" loads a response
 * model and marks which incident entries can be opened. "BriefingHistory" shows a list passed in
 * by the caller and hides the confirm button. "ReloadBriefingPage" fetches the briefing again from
 * the web service for the current duty id. Tapping an entry routes by entry type to an incident or
 * tour screen, and confirming gets a GPS fix, runs the save workflow, flags a sync and goes back.
 * Both commands share AlreadyHandlingTap, which disables them while either handler runs.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Features.Briefing;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Briefing;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class BriefingPageViewModel : BindableBase, INavigationAware
    {
        private readonly ISaveBriefingWorkflow _saveBriefingWorkflow;
        private readonly INetworkManager _networkManager;
        private readonly ILocationProvider _locationProvider;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILoggingService _loggingService;
        private readonly INavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IDependencyServiceWrapper _dependencyService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IActivityIndicatorService _activityIndicatorService;
        /// <summary>
        /// Entry chosen in the list through binding; the tap handlers and their workflows read it
        /// to decide where to navigate.
        /// </summary>
        private DailyOccurrence _selectedDailyOccurrence;
        private string _siteName;
        private string _employeeNameTitle;
        /// <summary>
        /// Guard shared by both commands: their CanExecute returns its negation, so while one
        /// handler runs neither command can start.
        /// </summary>
        private bool _alreadyHandlingTap;
        private DelegateCommand _confirmBriefingCommand;
        private DelegateCommand _dailyOccuranceTappedCommand;
        /// <summary>
        /// Starts as an empty list so the bound view has items before navigation; SetupBriefingInfo
        /// can replace it with null when the response has no occurrence book.
        /// </summary>
        private List<DailyOccurrence> _dailyOccurrences = new List<DailyOccurrence>();
        /// <summary>
        /// True by default; only the BriefingHistory mode sets it to false.
        /// </summary>
        private bool _confirmBriefingButtonVisibility = true;

        public BriefingPageViewModel(ISaveBriefingWorkflow saveBriefingWorkflow, INavigationService navigationService, IAlertService alertService,
            IActivityIndicatorService activityIndicatorService, INetworkManager networkManager, IApplicationProperties applicationProperties,
            ILoggingService loggingService, ITranslator translator, ILocationProvider locationProvider, IDependencyServiceWrapper dependencyService,
            IConfigurationManager configurationManager)
        {

            _navigationService = navigationService;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _applicationProperties = applicationProperties;
            _loggingService = loggingService;
            _dependencyService = dependencyService;
            _locationProvider = locationProvider;
            _configurationManager = configurationManager;
            _translator = translator;
            _saveBriefingWorkflow = saveBriefingWorkflow;
            // The data service is resolved through the dependency-service wrapper rather than
            // passed to the constructor.
            _dataService = _dependencyService.Get<IDataService>();
            // The label is the translated "EmployeeName" text followed by a colon.
            EmployeeNameTitle = _translator.GetValue("EmployeeName") + ":";
        }
        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;
        /// <summary>
        /// Holds the last response given to SetupBriefingInfo, which reads the occurrence list from
        /// it.
        /// </summary>
        private DailyOccurrenceBookResponseModel DobResponseData { get; set; }
        public List<DailyOccurrence> DailyOccurrences
        {
            get { return _dailyOccurrences; }
            set { SetProperty(ref _dailyOccurrences, value); }
        }
        public DailyOccurrence SelectedDailyOccurrence
        {
            get { return _selectedDailyOccurrence; }
            set { SetProperty(ref _selectedDailyOccurrence, value); }
        }

        public string SiteName
        {
            get { return _siteName; }
            set { SetProperty(ref _siteName, value); }
        }

        public string EmployeeNameTitle
        {
            get { return _employeeNameTitle; }
            set { SetProperty(ref _employeeNameTitle, value); }
        }
        public bool ConfirmBriefingButtonVisibility
        {
            get { return _confirmBriefingButtonVisibility; }
            set { SetProperty(ref _confirmBriefingButtonVisibility, value); }
        }
        private void SetConfirmBriefingButtonVisibility()
        {
        }

        /// <summary>
        /// Private, but it still raises change notifications through SetProperty, which
        /// ObservesProperty on both commands needs in order to re-evaluate CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        /// <summary>
        /// Created on first access and cached; ObservesProperty raises CanExecuteChanged whenever
        /// AlreadyHandlingTap changes, so the bound button disables while a handler is running.
        /// </summary>
        public DelegateCommand ConfirmBriefingCommand
        {
            get { return _confirmBriefingCommand ?? (_confirmBriefingCommand = new DelegateCommand(ConfirmBriefing, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap)); }
        }
        /// <summary>
        /// Same pattern as ConfirmBriefingCommand with the same guard, so an entry tap cannot start
        /// while a confirm is in progress, and the reverse.
        /// </summary>
        public DelegateCommand DailyOccuranceTappedCommand
        {
            get { return _dailyOccuranceTappedCommand ?? (_dailyOccuranceTappedCommand = new DelegateCommand(ShowDetailedListing, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap)); }
        }
        /// <summary>
        /// Async void because it is a command handler. Entry type 1 (incident) and type 2 (tour)
        /// have a workflow; any other type does nothing. If a workflow threw past its own catch,
        /// AlreadyHandlingTap would stay true and lock both commands.
        /// </summary>
        private async void ShowDetailedListing()
        {
            AlreadyHandlingTap = true;
            switch (SelectedDailyOccurrence.EntryType)
            {
                case 1: await IncidentWorkflow(); break;
                case 2: await TourWorkflow(); break;
                default:
                    break;
            }
            AlreadyHandlingTap = false;
        }

        private async Task IncidentWorkflow()
        {
            try
            {
                // In the BriefingInfo path, AllowNavigating is set true only for entries whose Id
                // has a value, so those entries can be read with Id.Value; an entry without the
                // flag does nothing on tap.
                if (SelectedDailyOccurrence.AllowNavigating)
                {
                    Models.Sync.Incident incident = _dataService.GetIncidentThroughIncidentId(SelectedDailyOccurrence.Id.Value);

                    var navigationParameters = new NavigationParameters();
                    navigationParameters.Add("incident", incident);
                    navigationParameters.Add("incidentCondition", Settings.IncidentCondition.Existing);
                    navigationParameters.Add("ToShowIncidentAlert", true);
                    await _navigationService.NavigateAsync("IncidentReportPage", navigationParameters);
                }
            }
            catch (Exception e)
            {
                _loggingService.Warn("Exception occured When incidentWorkflow. Exception : " + e.Message);
                _loggingService.Debug("Exception occured When incidentWorkflow. Exception : " + e.StackTrace);
                // The exception is wrapped as operation code 999 and shown, not rethrown, so
                // ShowDetailedListing goes on to clear the guard.
                var error = new OperationDetail(999, e);
                await _alertService.DisplayAlertUsingErrorInfo(error);
            }
        }

        /// <summary>
        /// Returns false after showing the "CannotFindAnyHistoryForThisType" alert when the entry
        /// has no Id; TourWorkflow stops on false.
        /// </summary>
        private async Task<bool> CheckItemHasQueryableId()
        {
            if (SelectedDailyOccurrence.Id == null)
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("CannotFindAnyHistoryForThisType"), null);
                return false;
            }
            return true;
        }

        private async Task TourWorkflow()
        {
            try
            {
                if (!await CheckItemHasQueryableId()) return;

                bool historyFound = _dataService.HasTourStatusHistory(SelectedDailyOccurrence.Id.Value);
                Models.Sync.Tour tour = _dataService.GetTourItem(SelectedDailyOccurrence.Id.Value);

                // Navigation needs both a stored tour item and existing status history; if either
                // is missing, the same "no history" alert is shown as for a missing Id.
                if (tour != null && historyFound)
                {
                    NavigationParameters nav = new NavigationParameters();
                    nav.Add("tour", tour);
                    _loggingService.Debug("START NAVIGATING TO TOUR PAGE");
                    await _navigationService.NavigateAsync("TourPage", nav);
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("CannotFindAnyHistoryForThisType"), null);
                }
            }
            catch (Exception e)
            {
                _loggingService.Trace("Exception occured tourWorkflow: " + e.Message);
                var error = new OperationDetail(999, e);
                await _alertService.DisplayAlertUsingErrorInfo(error);
            }
        }

        /// <summary>
        /// Opens this same page in history mode. The list travels under "BriefingHistory" and the
        /// title under "incident", which OnNavigatedTo copies into DailyOccurrences and SiteName
        /// before hiding the confirm button. Only OperationCanceledException is caught, and the
        /// finally block clears the guard on every path.
        /// </summary>
        public async void ShowIncidentHistory(string IncTitle, IList<DailyOccurrence> history)
        {
            try
            {
                AlreadyHandlingTap = true;
                NavigationParameters nav = new NavigationParameters();
                nav.Add("BriefingHistory", history);
                nav.Add("incident", IncTitle);
                await _navigationService.NavigateAsync("BriefingPage", nav);
            }
            catch (OperationCanceledException e)
            {
                _loggingService?.Warn("CheckBriefingForNavigation=>: " + e.Message);
                _loggingService?.Debug("CheckBriefingForNavigation=>: " + e.StackTrace);
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"), null);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Location comes first; if it fails, its error is shown and nothing is saved. On success
        /// the confirm workflow runs synchronously with the GPS data: an error is alerted,
        /// otherwise a sync is flagged and started and the page goes back.
        /// </summary>
        private async void ConfirmBriefing()
        {
            AlreadyHandlingTap = true;
            var result = await _locationProvider.GetLocationAsync();
            if (!result.operationDetail.IsError)
            {
                OperationDetail operationResult = CallConfirmWorkflow(result.gpsData);
                if (operationResult.IsError)
                {
                    await _alertService.DisplayAlertUsingErrorInfo(operationResult);
                }
                else
                {
                    // The "MustSync" flag is stored before the background sync attempt, which is
                    // handed the same application properties.
                    _applicationProperties.SaveProperty("MustSync", true);

                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties);
                    await _navigationService.GoBackAsync();
                }
            }
            else
            {
                await _alertService.DisplayAlertUsingErrorInfo(result.operationDetail);

            }
            AlreadyHandlingTap = false;
        }

        OperationDetail CallConfirmWorkflow(GPSData gpsData)
        {
            // DutyId is held as text and parsed with int.Parse, for example "42" becomes 42; text
            // that is not an integer throws a FormatException.
            return _saveBriefingWorkflow.ConfirmBriefing(gpsData, int.Parse(_configurationManager.PunchResponseData.DutyId));
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // BriefingInfo takes precedence, so only one of these two branches is applied.
            if (parameters.ContainsKey("BriefingInfo"))
            {
                var dobResponseData = parameters.GetValue<DailyOccurrenceBookResponseModel>("BriefingInfo");
                SetupBriefingInfo(dobResponseData);
            }
            else if (parameters.ContainsKey("BriefingHistory"))
            {
                DailyOccurrences = parameters.GetValue<List<DailyOccurrence>>("BriefingHistory");
                if (parameters.ContainsKey("incident")) SiteName = parameters.GetValue<string>("incident");
                ConfirmBriefingButtonVisibility = false;
            }
            // The reload check is separate from the branches above and runs after them, so
            // reloaded data replaces anything set from BriefingInfo.
            if (parameters.ContainsKey("ReloadBriefingPage") &&
                parameters.GetValue<bool>("ReloadBriefingPage") == true)
            {
                // The loading indicator is shown before the network check and hidden after either
                // outcome.
                _activityIndicatorService.ShowLoading(true);
                if (_networkManager.CanAccessWebservice())
                {
                    // The code after this await resumes on the UI thread, including the property
                    // updates and the loading indicator call.
                    OperationResult result = await _saveBriefingWorkflow.RetrieveDOB(int.Parse(_configurationManager.PunchResponseData.DutyId));

                    if (!result.OperationDetail.IsError)
                    {
                        // ResponseObject is cast to the briefing response model; an object of
                        // another type throws InvalidCastException.
                        SetupBriefingInfo((DailyOccurrenceBookResponseModel)result.ResponseObject);
                    }
                    else
                    {
                        await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail);
                    }
                }
                else
                {
                    // When the web service cannot be reached, alert code 715 is shown and no fetch
                    // is made.
                    await _alertService.DisplayAlertForCode(715);
                }
                _activityIndicatorService.ShowLoading(false);
            }
        }


        private void SetupBriefingInfo(DailyOccurrenceBookResponseModel dobResponseData)
        {
            DobResponseData = dobResponseData;
            // Null-conditional access: a null response or a missing book sets DailyOccurrences to
            // null.
            DailyOccurrences = DobResponseData?.DailyOccurrenceBook?.DailyOccurrences;

            // The site is looked up by the punch's site card id; a missing site falls back to a
            // new empty ZumeroSites, so SiteName takes its default value instead of throwing.
            ZumeroSites zumeroSite = _dataService.GetZumeroSite(_configurationManager.PunchResponseData.SiteCardId) ?? new ZumeroSites();
            SiteName = zumeroSite.SiteName;
            // Marking is skipped for a null or empty list.
            if (DailyOccurrences != null && DailyOccurrences.Any())
            {
                AllowNavigationForIncidentType();
            }
        }

        /// <summary>
        /// Collects the Ids of type-1 entries that have an Id and asks the data service which of
        /// them belong to active incident types. Only those become navigable and underlined.
        /// Example: Ids A and B with only A returned gives A AllowNavigating true with underline,
        /// and B false. Entries of other types are left untouched.
        /// </summary>
        private void AllowNavigationForIncidentType()
        {
            List<Guid> incTypeIds = DailyOccurrences.Where(item => item.EntryType == 1 && item.Id.HasValue).Select(item => item.Id.Value).ToList();
            List<Guid> validIncidentTypeIds = _dataService.GetValidIncidentIdFromActiveIncidentType(incTypeIds).Select(item => item.Id).ToList();
            foreach (DailyOccurrence item in DailyOccurrences)
            {
                if (item.EntryType == 1)
                {
                    // AllowNavigating is overwritten for each type-1 entry, so an earlier true can
                    // become false, while TextDecoration is only ever set to underline here.
                    item.AllowNavigating = (item.Id.HasValue && validIncidentTypeIds.Contains(item.Id.Value));
                    if (item.AllowNavigating)
                    {
                        item.TextDecoration = TextDecorations.Underline;
                    }
                }
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
