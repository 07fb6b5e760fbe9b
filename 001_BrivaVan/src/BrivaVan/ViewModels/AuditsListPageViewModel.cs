/*
 * Drives a list page of audit tours. On navigation it loads tours either from the data service,
 * using the current punch's site, employee and duty, or from a list passed in. It sorts and groups
 * those tours by their UI state and asks the form retriever to fetch each tour's published form. A
 * one-second device timer then refreshes each tour's schedule countdown and drops scheduled,
 * not-started tours whose post time has passed. Tapping a tour opens the audit page only when its
 * schedule info says it can start, and a tap flag tied to the command's can-execute blocks a
 * second tap while the first is handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Utilities;
using BrivaVan.Data;
using System.Linq;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;
using BrivaVan.Models;
using Plugin.Multilingual.Abstractions;
using Unity;

namespace BrivaVan.ViewModels
{
    public class AuditsListPageViewModel : BindableBase, INavigationAware
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly ILoggingService _loggingService;
        private readonly INavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ITranslator _translator;
        private readonly IScheduleTourTimerUiService _scheduleTourTimerUiService;
        private readonly IAlertService _alertService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IFormRetriever _formRetriever;
        private readonly IMultilingual _multilingual;
        private readonly ITask _task;

        private static bool _timeStarted;
        private static AuditsListPageViewModel _timerTarget;
        private bool _alreadyHandlingTap = false;
        private ObservableCollection<Utilities.Grouping<int, Tour>> _auditsGrouped;
        private string _countDownTextColor;
        private Tour _selectedAudit;
        private DelegateCommand<ItemTappedEventArgs> _auditTappedCommand;

        /// <summary>
        /// Unity picks this constructor. It takes the data service from the Xamarin.Forms
        /// DependencyService instead of the container, while the other constructor receives it as
        /// an argument.
        /// </summary>
        [InjectionConstructor]
        public AuditsListPageViewModel(
            ILoggingService loggingService, INavigationService navigationService,
            IActivityIndicatorService activityIndicatorService, ITranslator translator,
            IScheduleTourTimerUiService scheduleTourTimerUiService, IAlertService alertService,
            IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager,
            IFormRetriever formRetriever, IMultilingual multilingual, ITask task)
        {
            _configurationManager = configurationManager;
            _loggingService = loggingService;
            _navigationService = navigationService;
            _dataService = DependencyService.Get<IDataService>();
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
            _scheduleTourTimerUiService = scheduleTourTimerUiService;
            _alertService = alertService;
            _device = device;
            _formRetriever = formRetriever;
            _multilingual = multilingual;
            _task = task;
        }

        public AuditsListPageViewModel(
            ILoggingService loggingService, INavigationService navigationService,
            IActivityIndicatorService activityIndicatorService,
            ITranslator translator, IScheduleTourTimerUiService scheduleTourTimerUiService,
            IAlertService alertService, IDataService dataService,
            IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager,
            IFormRetriever formRetriever, IMultilingual multilingual, ITask task)
        {
            _configurationManager = configurationManager;
            _loggingService = loggingService;
            _navigationService = navigationService;
            _dataService = dataService;
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
            _scheduleTourTimerUiService = scheduleTourTimerUiService;
            _alertService = alertService;
            _device = device;
            _formRetriever = formRetriever;
            _multilingual = multilingual;
        }

        /// <summary>
        /// Read from configuration on each get, so a theme change in the config shows up on the
        /// next binding read.
        /// </summary>
        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;

        /// <summary>
        /// Set through SetProperty so that the tap command, which observes this property,
        /// re-evaluates its can-execute and stays disabled while a tap is in progress.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public ObservableCollection<Grouping<int, Tour>> AuditsGrouped
        {
            get => _auditsGrouped;
            set => SetProperty(ref _auditsGrouped, value);
        }

        public string CountDownTextColor
        {
            get => _countDownTextColor;
            set { SetProperty(ref _countDownTextColor, value); }
        }

        public Tour SelectedAudit
        {
            get => _selectedAudit;
            set => SetProperty(ref _selectedAudit, value);
        }

        /// <summary>
        /// Created once, on first access. The tapped event args are not used: the tour comes from
        /// SelectedAudit, which the list binding must set before the command runs.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> AuditTappedCommand =>
            _auditTappedCommand ?? (_auditTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToAuditPage, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void NavigateToAuditPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;
            // TourCanBeStarted comes from the ScheduleTourInfo that GroupTours creates and the
            // timer service keeps updating. The selected tour is passed to the audit page under
            // the key "tour".
            if (SelectedAudit.ScheduleTourInfo.TourCanBeStarted)
            {
                var navigationParameters = new NavigationParameters { { "tour", SelectedAudit } };
                _loggingService.Debug("Start navigating to Audits page");
                await _navigationService.NavigateAsync("AuditPage", navigationParameters);
            }
            else
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TourNotInTimeRange"), null);
            }

            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Shows the loading indicator when leaving this page; OnNavigatedTo hides it again on
        /// return.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;

            _activityIndicatorService.ShowLoading(false, null);

            // After the back navigation completes, the method continues with the checks below.
            if (parameters.ContainsKey("GoBack") && (bool)parameters["GoBack"])
            {
                await _navigationService.GoBackAsync();
            }

            // The list is rebuilt and the timer started only when this key is present.
            // DisplayTourList then casts its value, so the value must be a bool.
            if (parameters.ContainsKey("UpdateAuditTourListPageUI"))
            {
                await DisplayTourList(parameters).ConfigureAwait(true);
                StartScheduleTourTimer();
            }

            ResetToursGrouped();
        }

        /// <summary>
        /// On platforms other than Android, this replaces AuditsGrouped with a new collection
        /// holding the same groups, which raises a property change so the bound list reads the data
        /// again. On Android, or before any tours were loaded, nothing changes.
        /// </summary>
        private void ResetToursGrouped()
        {
            if (_device.RuntimePlatform == _device.Android)
            {
                return;
            }
            var earlierData = AuditsGrouped;
            if (earlierData == null)
            {
                return;
            }
            AuditsGrouped = new ObservableCollection<Grouping<int, Tour>>(earlierData);
        }

        private void StartScheduleTourTimer()
        {
            // The flag is static, so only one timer runs per process, even across new instances of
            // this view model; it ticks for the latest one. An error stops the timer and clears the
            // flag, so the next start runs it again.
            _timerTarget = this;
            if (_timeStarted)
            {
                return;
            }
            _timeStarted = true;
            _device.StartTimer(TimeSpan.FromSeconds(1), () => _timerTarget.PopulateEachTourTimer());
        }

        /// <summary>
        /// Runs on every timer tick. Returning false stops the device timer, so any exception ends
        /// the countdown until the timer is started again.
        /// </summary>
        private bool PopulateEachTourTimer()
        {
            try
            {
                UpdateScheduleTourInfo();
                return true;
            }
            catch (Exception e)
            {
                _loggingService.Warn("Exception when populating schedule tour timer: " + e.Message);
                _loggingService.Debug("Exception when populating schedule tour timer : " + e.StackTrace);
                _timeStarted = false;
                return false;
            }
        }

        /// <summary>
        /// Called each second from the timer. Iterating over a ToList copy lets the loop remove
        /// tours from the group it walks without breaking the enumerator.
        /// </summary>
        private void UpdateScheduleTourInfo()
        {
            bool pastTour = false;
            foreach (var tourList in AuditsGrouped)
            {
                foreach (var tour in tourList.ToList())
                {
                    // A scheduled tour still in state 0 is dropped once UTC now passes its
                    // PostTime, and every other tour gets its countdown recomputed. A group
                    // emptied this way stays in the collection.
                    if (tour.Scheduling && DateTime.UtcNow > tour.PostTime && tour.StateId == 0)
                    {
                        tourList.Remove(tour);
                        pastTour = true;
                    }
                    else
                    {
                        _scheduleTourTimerUiService.SetScheduleTourTimer(tour);
                    }
                }
            }
            if (pastTour)
            {
                // Removing items inside a group leaves the AuditsGrouped reference unchanged, so a
                // fresh outer collection is assigned to raise a property change.
                AuditsGrouped = new ObservableCollection<Grouping<int, Tour>>(AuditsGrouped);
            }
        }

        /// <summary>
        /// Each tour gets a new ScheduleTourInfo before the timer service fills it, so the tap
        /// handler can read TourCanBeStarted from the first display.
        /// </summary>
        private void initTourTimerAndColor(IList<Tour> tours)
        {
            foreach (var tour in tours)
            {
                tour.ScheduleTourInfo = new ScheduleTourInfo();
                _scheduleTourTimerUiService.SetScheduleTourTimer(tour);
            }
        }

        private async Task DisplayTourList(INavigationParameters parameters)
        {
            // With the flag true and no passed list, tours come from the data service using the
            // punch response, and int.Parse throws if SiteCardId or DutyId is not an integer.
            // Otherwise a passed list is used, keeping only its Tour items. With the flag false
            // and no list, nothing is loaded and AuditsGrouped keeps its earlier value.
            if ((bool)parameters["UpdateAuditTourListPageUI"] && !parameters.ContainsKey("AuditsListPage"))
            {
                var tours = _dataService.GetAvailableTours(int.Parse(_configurationManager.PunchResponseData.SiteCardId), _configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), true);
                // A null result leaves the earlier grouping in place and downloads no forms.
                if (tours != null)
                {
                    GroupTours(tours);
                    await DownloadToursForms(tours);
                }
            }
            else if (parameters.ContainsKey("AuditsListPage"))
            {
                var tours = parameters.GetValue<IList<object>>("AuditsListPage").OfType<Tour>().ToList();
                GroupTours(tours);
                await DownloadToursForms(tours);
            }
        }

        /// <summary>
        /// Orders by StateIdforUI with a stable sort, moves not-started tours to the end, then
        /// groups by StateIdforUI; GroupBy keeps keys in order of first appearance and items in
        /// their list order. Example with equal StateIdforUI: A(state 1), B(0, scheduled, due
        /// 10:00), C(0, unscheduled, "Zed"), D(0, scheduled, due 09:00) and E(0, unscheduled,
        /// "Alpha") become A, D, B, E, C. The reordering works on the local copy made by ToList, so
        /// the caller's list is unchanged.
        /// </summary>
        private void GroupTours(IList<Tour> tours)
        {
            tours = tours.OrderBy(t => t.StateIdforUI).ToList();
            SortNotStartedToursList(tours);
            initTourTimerAndColor(tours);

            Utilities.Grouping<int, Tour>[] groups =
                tours.GroupBy(tour => tour.StateIdforUI).Select(tourGroup => new Utilities.Grouping<int, Tour>(tourGroup.Key, tourGroup))
                    .ToArray();
            var collection = new ObservableCollection<Utilities.Grouping<int, Tour>>(groups.ToList());
            AuditsGrouped = collection;
        }

        /// <summary>
        /// Shows the loading indicator for the whole call, and the finally hides it on every exit,
        /// including the early return when no tour has a CurrentPublishedId. Only
        /// OperationCanceledException is caught and logged; any other exception leaves the method
        /// after the indicator is hidden.
        /// </summary>
        private async Task DownloadToursForms(IList<Tour> tours)
        {
            try
            {
                _activityIndicatorService.ShowLoading(true, null);
                List<Tour> toursToRetrieve = tours.Where(tour => tour.CurrentPublishedId.HasValue).ToList();
                if (toursToRetrieve.Count < 1)
                {
                    return;
                }

                List<FormItem> formItems = new List<FormItem>();
                // One FormItem per tour, carrying only its published id.
                toursToRetrieve.ForEach(tour => { formItems.Add(new FormItem { PublishedId = tour.CurrentPublishedId }); });

                // This is null when the multilingual service or its culture is null, and is passed
                // on as is.
                var languageCode = _multilingual?.CurrentCultureInfo?.TwoLetterISOLanguageName;
                // Only the middle element of the returned tuple is used. An error there shows a
                // toast asking for an internet connection, and the download is not retried here.
                var (_, retrieveFormsResult, _) = await _formRetriever.RetrieveFormItemsForUserContext(languageCode, formItems);
                if (retrieveFormsResult.IsError)
                {
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("DownloadToursForms=>: " + ex.Message);
                _loggingService.Debug("DownloadToursForms=>: " + ex.StackTrace);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false, null);
            }
        }


        /// <summary>
        /// Mutates the given list in place. Tours with StateId 0 are removed and added back at the
        /// end, scheduled ones by DueTime first, then unscheduled ones by Name. Tours in other
        /// states keep their order at the front.
        /// </summary>
        private void SortNotStartedToursList(IList<Tour> tours)
        {
            var notStartedTours = tours.Where(x => x.StateId == 0).ToList();
            var scheduleTours = notStartedTours.Where(x => x.Scheduling).ToList();
            var normalTours = notStartedTours.Where(x => !x.Scheduling).ToList().OrderBy(tour => tour.Name).ToList();
            scheduleTours = scheduleTours.OrderBy(x => x.DueTime).ToList();

            notStartedTours.ForEach(tour => tours.Remove(tour));
            scheduleTours.ForEach(tour => tours.Add(tour));
            normalTours.ForEach(tour => tours.Add(tour));
        }

        /// <summary>
        /// Left empty, so nothing happens before the page is shown; loading and the timer start in
        /// OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public class TourGroup : List<Tour>
        {
            public string Title { get; set; }
            public string StateId { get; set; }
        }
    }
}
