/*
 * View model for the main tour list page. It loads tours from the data service or from navigation
 * parameters, orders and groups them by UI state, downloads the forms they publish, and opens a
 * tour page on tap only when the tour's schedule allows it. After a load, a one-second device
 * timer refreshes each tour's countdown and drops scheduled, not-started tours whose post time has
 * passed. The timer state lives in static fields, so one timer runs at a time and updates the most
 * recently loaded instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Multilingual;
using Plugin.Multilingual.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.Utilities;
using BrivaVan.Data;
using Unity;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Microcharts;
using Microcharts.Forms;

namespace BrivaVan.ViewModels
{
    public class ToursListPageViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Shared by every instance: true while the device timer runs, and cleared only when the
        /// timer callback fails.
        /// </summary>
        private static bool _timeStarted;
        /// <summary>
        /// The instance the running timer updates; it is repointed on each StartScheduleTourTimer
        /// call so a newly loaded page takes over the existing timer.
        /// </summary>
        private static ToursListPageViewModel _timerTarget;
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
        private bool _alreadyHandlingTap;
        private ObservableCollection<Utilities.Grouping<int, Tour>> _toursGrouped;
        private string _countDownTextColor;
        private Tour _selectedTour;
        private DelegateCommand<ItemTappedEventArgs> _tourTappedCommand;


        /// <summary>
        /// Unity selects this constructor; the data service is resolved from the Xamarin.Forms
        /// DependencyService instead of being injected.
        /// </summary>
        [InjectionConstructor]
        public ToursListPageViewModel(ILoggingService loggingService, INavigationService navigationService,
            IActivityIndicatorService activityIndicatorService, ITranslator translator, IScheduleTourTimerUiService scheduleTourTimerUiService, IAlertService alertService, IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager, IFormRetriever formRetriever, IMultilingual multilingual, ITask task)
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

        /// <summary>
        /// Overload that receives the data service as a parameter instead of resolving it through
        /// DependencyService.
        /// </summary>
        public ToursListPageViewModel(ILoggingService loggingService, INavigationService navigationService,
            IActivityIndicatorService activityIndicatorService, ITranslator translator, IScheduleTourTimerUiService scheduleTourTimerUiService, IAlertService alertService, IDataService dataService, IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager, IFormRetriever formRetriever, IMultilingual multilingual, ITask task)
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

        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public class TourGroup : List<Tour>
        {
            public string Title { get; set; }
            public string StateId { get; set; }

        }

        public ObservableCollection<Utilities.Grouping<int, Tour>> ToursGrouped
        {
            get => _toursGrouped;
            set => SetProperty(ref _toursGrouped, value);
        }

        public string CountDownTextColor
        {
            get => _countDownTextColor;
            set => SetProperty(ref _countDownTextColor, value);
        }

        public Tour SelectedTour
        {
            get => _selectedTour;
            set { SetProperty(ref _selectedTour, value); }
        }

        /// <summary>
        /// Disabled while AlreadyHandlingTap is true; ObservesProperty re-raises CanExecuteChanged
        /// when the flag changes, so taps during a navigation or an alert are ignored.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> TourTappedCommand =>
            _tourTappedCommand ?? (_tourTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToTourPage,
                                     x => !AlreadyHandlingTap)
                                 .ObservesProperty(() => AlreadyHandlingTap));

        private async void NavigateToTourPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;

            // TourCanBeStarted comes from the ScheduleTourInfo that initTourTimerAndColor creates
            // and hands to the timer service; SelectedTour must already be set by the list
            // binding.
            if (SelectedTour.ScheduleTourInfo.TourCanBeStarted)
            {
                var navigationParams = new NavigationParameters
                {
                    { "tour", SelectedTour }
                };

                _loggingService.Debug("START NAVIGATING TO TOUR PAGE");
                await _navigationService.NavigateAsync("TourPage", navigationParams);
            }
            else
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TourNotInTimeRange"));
            }

            // Cleared after the navigation or the alert completes, which enables the command
            // again.
            AlreadyHandlingTap = false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _activityIndicatorService.ShowLoading(false);

            if (parameters.ContainsKey("GoBack") && (bool)parameters["GoBack"])
            {
                // Awaited, so the list update below runs only after the back navigation finishes.
                await _navigationService.GoBackAsync();
            }

            if (parameters.ContainsKey("UpdateAuditTourListPageUI"))
            {
                // ConfigureAwait(true) resumes on the captured synchronization context before the
                // timer is started.
                await DisplayTourList(parameters).ConfigureAwait(true);
                StartScheduleTourTimer();
            }

            //fix screen not reload
            ResetToursGrouped();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// On platforms other than Android, the list is replaced by a new collection holding the
        /// same groups, which forces bound views to rebind.
        /// </summary>
        private void ResetToursGrouped()
        {
            //no need on Android;
            if (_device.RuntimePlatform == _device.Android) return;

            var currentList = ToursGrouped;
            if (currentList == null) return;
            ToursGrouped = new ObservableCollection<Utilities.Grouping<int, Tour>>(currentList);
        }

        private void StartScheduleTourTimer()
        {
            _timerTarget = this;
            // Only the first call creates the timer; later calls only redirect it to this instance
            // through _timerTarget.
            if (_timeStarted) return;
            _timeStarted = true;
            _device.StartTimer(TimeSpan.FromSeconds(1), () => _timerTarget.PopulateEachTourTimer());
        }

        private bool PopulateEachTourTimer()
        {
            try
            {
                UpdateScheduleTourInfo();

                // Returning true keeps the device timer repeating; returning false stops it.
                return true;
            }
            catch (Exception ex)
            {
                _loggingService.Warn("Exception when populating schedule tour timer: " + ex.Message);
                _loggingService.Debug("Exception when populating schedule tour timer : " + ex.StackTrace);
                // Clearing the flag lets the next StartScheduleTourTimer create a new timer, for
                // example after the loop threw because ToursGrouped was null.
                _timeStarted = false;
                return false;
            }
        }

        private void UpdateScheduleTourInfo()
        {
            var updateUI = false;

            foreach (var tourGroup in ToursGrouped)
            {
                // Iterates a copy because tours are removed from the group inside the loop.
                foreach (var tour in tourGroup.ToList())
                {
                    // A scheduled tour still in StateId 0 after its PostTime is dropped from the
                    // list; every other tour gets its countdown refreshed.
                    if (tour.Scheduling && DateTime.UtcNow > tour.PostTime && tour.StateId == 0)
                    {
                        tourGroup.Remove(tour);

                        updateUI = true;
                    }
                    else
                    {
                        _scheduleTourTimerUiService.SetScheduleTourTimer(tour);
                    }
                }
            }

            if (updateUI)
            {
                // After removals, the outer collection is replaced with a new instance so
                // ToursGrouped raises a property change.
                ToursGrouped = new ObservableCollection<Grouping<int, Tour>>(ToursGrouped);
            }
        }

        private void initTourTimerAndColor(IList<Tour> tours)
        {
            foreach (var tour in tours)
            {
                // Every tour gets a new ScheduleTourInfo before the timer service fills it, which
                // replaces any state carried on tours passed in through parameters.
                tour.ScheduleTourInfo = new ScheduleTourInfo();
                _scheduleTourTimerUiService.SetScheduleTourTimer(tour);
            }
        }
        /// <summary>
        /// Loads from the database when the flag is true and no tour list was passed; a passed
        /// ToursListPage list takes precedence and is filtered to Tour items. A non-bool
        /// UpdateAuditTourListPageUI value throws on the cast.
        /// </summary>
        private async Task DisplayTourList(INavigationParameters parameters)
        {
            //GET TOUR LIST FROM DB
            if ((bool)parameters["UpdateAuditTourListPageUI"] && !parameters.ContainsKey("ToursListPage"))
            {
                var tours = _dataService.GetAvailableTours(int.Parse(_configurationManager.PunchResponseData.SiteCardId), _configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId));
                // Grouping and form download happen only when the data service returned a list.
                if (tours != null)
                {
                    GroupTours(tours);

                //retrieve forms
                await DownloadToursForms(tours);
                }
            }

            if (parameters.ContainsKey("ToursListPage"))
            {
                var tours = parameters.GetValue<IList<object>>("ToursListPage").OfType<Tour>().ToList();
                GroupTours(tours);

                //retrieve forms
                await DownloadToursForms(tours);
            }
        }

        private void GroupTours(IList<Tour> tours)
        {
            //ordered grouping
            tours = tours.OrderBy(t => t.StateIdforUI).ToList();
            // Tours are ordered by StateIdforUI first, and then the StateId 0 tours are moved to
            // the end. Example: A (StateId 1), B (StateId 0, scheduled, due later), C (StateId 0,
            // unscheduled), D (StateId 0, scheduled, due earlier) becomes A, D, B, C.
            SortNotStartedToursList(tours);

            initTourTimerAndColor(tours);

        // GroupBy keeps the order in which keys first appear and the element order inside each
        // group, so the sorted order above survives grouping.
        ToursGrouped = new ObservableCollection<Utilities.Grouping<int, Tour>>(tours
            .GroupBy(tour => tour.StateIdforUI)
            .Select(tourGroup => new Utilities.Grouping<int, Tour>(tourGroup.Key, tourGroup)).ToList());
        }

        private async Task DownloadToursForms(IList<Tour> tours)
        {
            // Download related forms
            try
            {
                _activityIndicatorService.ShowLoading(true);

                var tourSource = tours;

                // Only tours with a CurrentPublishedId have a form to fetch.
                var eligibleFormTours = tourSource.Where(tour => tour.CurrentPublishedId.HasValue)
                    .ToList();

                // Returning here still runs the finally block, which hides the loading indicator.
                if(eligibleFormTours.Count<1) return;

                List<FormItem> formItems = new List<FormItem>();
                eligibleFormTours.ForEach(tour=> formItems.Add(new FormItem()
                {
                    PublishedId = tour.CurrentPublishedId
                }));

                // Two-letter language code of the current culture, or null when the multilingual
                // service or its culture is null.
                var cultureInfo = _multilingual?.CurrentCultureInfo?.TwoLetterISOLanguageName;
               
                var retrieveFormResult = await _formRetriever.RetrieveFormItemsForUserContext(cultureInfo, formItems);
                // Item2 carries the retrieval status; on error, the HaveInternetConnectionForForm
                // text is shown as a toast and the load continues.
                if (retrieveFormResult.Item2.IsError)
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
            }
            catch (OperationCanceledException ex)
            {
                // Only cancellation is caught and logged; other exceptions propagate after the
                // finally block hides the indicator.
                _loggingService.Warn("DownloadToursForms=>: " + ex.Message);
                _loggingService.Debug("DownloadToursForms=>: " + ex.StackTrace);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Reorders the list in place. Tours with StateId 0 are removed and appended back,
        /// scheduled ones first by DueTime and then the rest by Name, while all other tours keep
        /// their earlier order. GroupTours passes its own ToList copy, so the caller's list is
        /// untouched.
        /// </summary>
        private void SortNotStartedToursList(IList<Tour> tours)
        {
            var finishedTours = tours.Where(x => x.StateId == 0).ToList(); // state is not started
            var notStartedTours = finishedTours.Where(x => x.Scheduling).ToList(); // scheduling mode is on
            var otherTours =
                finishedTours.Where(x => !x.Scheduling).OrderBy(tour => tour.Name).ToList(); // scheduling mode is off

            notStartedTours = notStartedTours.OrderBy(x => x.DueTime).ToList(); // sort scheduled tours by due time

            finishedTours.ForEach(tour => { tours.Remove(tour); });
            notStartedTours.ForEach(tour => { tours.Add(tour); });
            otherTours.ForEach(tour => { tours.Add(tour); });

        }
    }
}
