/*
 * Keeps two lists: the full set of site locations handed over on navigation, and the filtered set
 * the page shows. OnNavigatedTo stores the full set and runs the first search. Each new SearchText
 * refilters it through ILocationSearchService, and the selection command sends SelectedLocation
 * back to the previous page. A tap flag turns the command off while the page is going back, so one
 * choice cannot navigate twice.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Picks the location of a new incident from the site's locations, searchable by name. The
    /// chosen location goes back under "LocationFromLocationSelectionPage".
    /// </summary>
    public class LocationSelectionPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILocationSearchService _locationSearchService;
        /// <summary>
        /// Starts empty, not null, so a search that runs before OnNavigatedTo supplies the list,
        /// such as typing into the box, passes an empty list to the search service and shows
        /// nothing.
        /// </summary>
        private IList<SiteLocation> _allSiteLocations = new List<SiteLocation>();
        private IList<SiteLocation> _locations;
        private SiteLocation _selectedLocation;
        private string _searchText;
        private bool _alreadyHandlingTap;
        private DelegateCommand _locationSelectedCommand;

        public LocationSelectionPageViewModel(INavigationService navigationService, IConfigurationManager configurationManager,
            ILocationSearchService locationSearchService)
        {
            _navigationService = navigationService;
            _configurationManager = configurationManager;
            _locationSearchService = locationSearchService;
        }

        /// <summary>
        /// Locations matching SearchText, each named by its full path.
        /// </summary>
        public IList<SiteLocation> Locations
        {
            get => _locations;
            set => SetProperty(ref _locations, value);
        }

        public SiteLocation SelectedLocation
        {
            get => _selectedLocation;
            set => SetProperty(ref _selectedLocation, value);
        }

        /// <summary>
        /// Each change searches again; empty text lists every location.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    Search();
                }
            }
        }

        /// <summary>
        /// Private, but still raised through SetProperty, because the command's ObservesProperty
        /// listens for its change to query CanExecute again.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public DelegateCommand LocationSelectedCommand => _locationSelectedCommand ?? (_locationSelectedCommand =
            new DelegateCommand(LocationSelected, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void LocationSelected()
        {
            // A tap that leaves no selection does nothing and leaves the command enabled.
            if (SelectedLocation == null)
            {
                return;
            }

            // Set before the await and cleared after it, so controls bound to the command see it
            // as unable to execute while going back, and a second tap cannot start a second
            // GoBackAsync.
            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters { { "LocationFromLocationSelectionPage", SelectedLocation } };
            await _navigationService.GoBackAsync(parameters);
            AlreadyHandlingTap = false;
        }

        private void Search()
        {
            // Passes the full list, the site card id of the shared PunchResponseData and the
            // current text, then replaces Locations with the list that comes back instead of
            // changing the old one.
            Locations = _locationSearchService.GetSiteLocationsBySearch(_allSiteLocations, _configurationManager.PunchResponseData.SiteCardId, SearchText);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without this key, the stored list stays as it was (empty on first arrival) and no
            // search runs.
            if (parameters.ContainsKey("incidentSiteLocations"))
            {
                _allSiteLocations = parameters.GetValue<IList<SiteLocation>>("incidentSiteLocations");
                Search();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
