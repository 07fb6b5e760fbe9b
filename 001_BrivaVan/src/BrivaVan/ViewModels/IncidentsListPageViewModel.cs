/*
 * Lists incidents, either those of one incident type or those of one tour, depending on the
 * navigation parameters received. The list is sorted newest first and grouped by status for
 * display. Tapping an incident opens it on the incident report page as existing, and the create
 * button opens that page for a new incident of the current type. A shared AlreadyHandlingTap flag
 * disables both commands while a navigation is in progress, so repeated taps do not start a second
 * navigation.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class IncidentsListPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IAlertService _alertService;
        private readonly IConfigurationManager _configurationManager;
        private int _incidentTypeId;
        /// <summary>
        /// Set once the page has been opened from a tour; it changes both what OnNavigatedFrom
        /// sends back and the parameters used when an incident is opened.
        /// </summary>
        private bool _navigatedFromTour = false;
        private bool _AlreadyHandlingTap = false;
        private bool _createNewIncidentVisibility = false;
        private IList<Incident> _incidents;
        private Incident _selectedIncident;
        private string _title;
        private System.Guid _tourId = System.Guid.Empty;
        /// <summary>
        /// Starts as an empty collection and is only replaced when there is at least one incident
        /// to group, so the view always has a non-null source.
        /// </summary>
        private ObservableCollection<Grouping<int, Incident>> _incidentsGrouped = new ObservableCollection<Grouping<int, Incident>>();

        private DelegateCommand _incidentTappedCommand;
        private DelegateCommand _createNewIncidentTappedCommand;

        /// <summary>
        /// Marks this constructor for Unity to use; it gets the data service from the Xamarin.Forms
        /// DependencyService, while the other constructor takes it as a parameter.
        /// </summary>
        [Unity.InjectionConstructor]
        public IncidentsListPageViewModel(INavigationService navigationService,
                                          IAlertService alertService,
                                          IActivityIndicatorService activityIndicatorService,
                                          ILoggingService loggingService,
                                          IConfigurationManager configurationManager)
        {
            _navigationService = navigationService;
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _alertService = alertService;
            _configurationManager = configurationManager;
        }

        public IncidentsListPageViewModel(INavigationService navigationService,
                                         
                                          ILoggingService loggingService,
                                          IDataService dataService,
                                          IActivityIndicatorService activityIndicatorService,
                                          IConfigurationManager configurationManager,
                                          IAlertService alertService)
        {
            _navigationService = navigationService;
            _dataService = dataService;
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _alertService = alertService;
            _configurationManager = configurationManager;
        }

        public string BackgroundColor { get { return _configurationManager.Config.ThemeColours.Background; } }

        public bool AlreadyHandlingTap
        {
            get => _AlreadyHandlingTap;
            set => this.SetProperty(ref _AlreadyHandlingTap, value);
        }

        public bool CreateNewIncidentVisibility
        {
            get => _createNewIncidentVisibility;
            set => this.SetProperty(ref _createNewIncidentVisibility, value);
        }

        public ObservableCollection<Grouping<int, Incident>> IncidentsGrouped
        {
            get => _incidentsGrouped;
            set => SetProperty(ref _incidentsGrouped, value);
        }

        public IList<Incident> Incidents
        {
            get => _incidents;
            set => this.SetProperty(ref _incidents, value);
        }

        public Incident SelectedIncident
        {
            get => _selectedIncident;
            set => this.SetProperty(ref _selectedIncident, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Passes a "tour" key with a null value back only when this page came from a tour.
            if (_navigatedFromTour)
                parameters.Add("tour", null);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Incident-type path: shows the type's name as the title and enables the create
            // button.
            if (parameters.ContainsKey("IncidentTypesId"))
            {
                _incidentTypeId = (int)parameters["IncidentTypesId"];
                Title = _dataService.GetIncidentType((int)parameters["IncidentTypesId"]).Name;
                Incidents = _dataService.GetIncidents(_incidentTypeId);

                // A null list raises the alert for code 999, and execution continues with
                // Incidents still null.
                if (Incidents is null)
                    await _alertService.DisplayAlertForCode(999);

                CreateNewIncidentVisibility = true;
            }

            // Tour path: it runs after the type path, so if both keys are present its incidents,
            // title and hidden create button win.
            if (parameters.ContainsKey("NavigateFromTour") && parameters.GetValue<bool>("NavigateFromTour"))
            {
                _activityIndicatorService.ShowLoading(false);
                _tourId = parameters.GetValue<System.Guid>("TourId");
                Incidents = _dataService.GetTourIncidents(_tourId);

                // With no incidents for the tour the page goes back and asks the tour page to
                // refresh, but the code below still runs.
                if (Incidents.Count < 1)
                {
                    var goBackParameter = new NavigationParameters();
                    goBackParameter.Add("UpdateTourPageUI", true);
                    await _navigationService.GoBackAsync(goBackParameter);
                }
                // If the tour item is not found, the null-conditional yields null and the title
                // becomes just " incidents".
                Title = _dataService.GetTourItem(_tourId)?.Name + " incidents";
                _navigatedFromTour = true;
                CreateNewIncidentVisibility = false;
            }

            GroupIncidentsByStatus();
        }

        /// <summary>
        /// Sorts incidents newest first and groups them by status. GroupBy keeps the order in which
        /// keys first appear, so groups are ordered by their newest incident. For example, A(status
        /// 1, 10:00), B(status 2, 9:00) and C(status 1, 8:00) give [1: A, C] then [2: B]. An empty
        /// or null list leaves the previous groups in place.
        /// </summary>
        private void GroupIncidentsByStatus()
        {
            if (Incidents?.Count > 0)
            {
                // Reassigning Incidents replaces the list with the sorted copy, and SetProperty
                // notifies the view of the change.
                Incidents = Incidents.OrderByDescending(t => t.LastUpdated).ToList();

                var incidentsGrouped = new ObservableCollection<Grouping<int, Incident>>(
               Incidents.GroupBy(inc => inc.Status).Select(incidentGroup => new Grouping<int, Incident>(incidentGroup.Key, incidentGroup))
               .ToList());

                IncidentsGrouped = incidentsGrouped;

            }
        }

        public string Title
        {
            get => _title;
            set => this.SetProperty(ref _title, value);
        }

        /// <summary>
        /// CanExecute is false while AlreadyHandlingTap is set; ObservesProperty re-evaluates it
        /// whenever that flag changes.
        /// </summary>
        public DelegateCommand IncidentTappedCommand => _incidentTappedCommand ?? (_incidentTappedCommand = new DelegateCommand(() => NavigateToIncidentReportPage(),
                () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// The flag is set before awaiting the navigation and cleared after it, so tap commands
        /// stay disabled until NavigateAsync completes. If NavigateAsync throws, the flag is never
        /// cleared.
        /// </summary>
        private async void NavigateToIncidentReportPage()
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace($"Opening an existing incident : {SelectedIncident.Title}");

            var naviationParams = new NavigationParameters {
               { "incident", SelectedIncident }, { "incidentCondition", IncidentCondition.Existing },
                { "NavigateFromTour", _navigatedFromTour },
                { "TourId", _tourId },
                { "ToShowIncidentAlert", true }
            };
            await _navigationService.NavigateAsync("IncidentReportPage", naviationParams);
            AlreadyHandlingTap = false;
        }

        public DelegateCommand CreateNewIncidentTappedCommand => _createNewIncidentTappedCommand ?? (_createNewIncidentTappedCommand = new DelegateCommand(() => CreateNewIncident(),
                () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Sends only the current type id and the New condition, with no tour or location, unlike
        /// new incidents started from the incident types list.
        /// </summary>
        private async void CreateNewIncident()
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace($"Creating a new incident : Incident Type Id : {_incidentTypeId}");

            var naviationParams = new NavigationParameters();
            naviationParams.Add("IncidentTypesId", _incidentTypeId);
            naviationParams.Add("incidentCondition", IncidentCondition.New);
            await _navigationService.NavigateAsync("IncidentReportPage", naviationParams);
            AlreadyHandlingTap = false;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
          
        }
    }
}
