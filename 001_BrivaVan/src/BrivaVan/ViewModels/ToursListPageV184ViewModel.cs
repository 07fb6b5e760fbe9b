/*
 * View model for a tour list page that shows available tours grouped by their UI state and opens a
 * tour page on tap. A tap sets a busy flag that disables the tap command until OnNavigatedTo
 * clears it when the page is shown again. The loading indicator is shown on leaving and hidden on
 * arriving. The grouped list is rebuilt only when navigation parameters carry a true
 * UpdateAuditTourListPageUI flag.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microcharts.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class ToursListPageV184ViewModel : BindableBase, INavigationAware
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly ILoggingService _loggingService;
        private readonly INavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ITranslator _translator;
        private bool _alreadyHandlingTap;
        private ObservableCollection<Grouping<int, Tour>> _toursGrouped;
        private Tour _selectedTour;


        public ToursListPageV184ViewModel(ILoggingService loggingService, INavigationService navigationService,
            IActivityIndicatorService activityIndicatorService, ITranslator translator, IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
            _loggingService = loggingService;
            _navigationService = navigationService;
            // The data service comes from the Xamarin.Forms DependencyService rather than from the
            // constructor parameters.
            _dataService = DependencyService.Get<IDataService>();
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
        }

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

        public class Grouping<K, T> : ObservableCollection<T>
        {
            public K Key { get; private set; }

            /// <summary>
            /// Items are added to the underlying Items list, so construction raises no
            /// collection-changed events.
            /// </summary>
            public Grouping(K key, IEnumerable<T> items)
            {
                Key = key;
                foreach (var item in items)
                    Items.Add(item);
            }
        }

        public ObservableCollection<Grouping<int, Tour>> ToursGrouped
        {
            get => _toursGrouped;
            set => SetProperty(ref _toursGrouped, value);
        }

        public Tour SelectedTour
        {
            get => _selectedTour;
            set { SetProperty(ref _selectedTour, value); }
        }

        private DelegateCommand<ItemTappedEventArgs> _tourTappedCommand;
        /// <summary>
        /// CanExecute is false while a tap is being handled, and ObservesProperty re-evaluates it
        /// whenever AlreadyHandlingTap changes, so repeated taps before navigation completes are
        /// ignored.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> TourTappedCommand =>
            _tourTappedCommand ?? (_tourTappedCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToTourPage,
                                      x => !AlreadyHandlingTap)
                                  .ObservesProperty(() => AlreadyHandlingTap));

        private async void NavigateToTourPage(ItemTappedEventArgs obj)
        {
            // Not reset in this method; it stays true until OnNavigatedTo runs when this page is
            // shown again.
            AlreadyHandlingTap = true;

            var navigationParams = new NavigationParameters
            {
                { "tour", SelectedTour }
            };

            _loggingService.Debug("START NAVIGATING TO TOUR PAGE");

            await _navigationService.NavigateAsync("TourPage", navigationParams);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _activityIndicatorService.ShowLoading(false);

            // A GoBack value that is not a bool throws on the cast.
            if (parameters.ContainsKey("GoBack") && (bool)parameters["GoBack"])
            {
                // Started without awaiting, so the list refresh below still runs in the same call.
                _navigationService.GoBackAsync();
            }

            if (parameters.ContainsKey("UpdateAuditTourListPageUI"))
            {
                if ((bool)parameters["UpdateAuditTourListPageUI"])
                {
                    // SiteCardId and DutyId are stored as strings, and int.Parse throws if they
                    // are not numeric; tours are grouped by StateIdforUI, with groups in the order
                    // their keys first appear.
                    ToursGrouped = new ObservableCollection<Grouping<int, Tour>>(_dataService.GetAvailableTours(int.Parse(_configurationManager.PunchResponseData.SiteCardId), _configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId))
                        .GroupBy(tour => tour.StateIdforUI)
                        .Select(tourGroup => new Grouping<int, Tour>(tourGroup.Key, tourGroup)).ToList());
                }
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

    }
}
