using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// One level of the site's location tree: the children of a location, or the top-level
    /// locations when opened without "ParentIdInfo". A tap opens the next level; locations are
    /// added and edited on AddEditLocationPage.
    /// </summary>
    public class SiteTreePageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILocationSearchService _locationSearchService;
        private readonly INetworkManager _networkManager;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IDataService _dataService;
        private IList<SiteLocation> _allSiteLocations = new List<SiteLocation>();
        private SiteLocation _parentLocation;
        private IList<SiteLocation> _locations;
        private SiteLocation _selectedLocation;
        private string _locationPath;
        private bool _alreadyHandlingTap;
        private DelegateCommand _locationTappedCommand;
        private DelegateCommand _addLocationCommand;
        private DelegateCommand _editLocationCommand;

        /// <summary>
        /// The data service comes from the Xamarin.Forms DependencyService, as on
        /// AddEditLocationPage.
        /// </summary>
        public SiteTreePageViewModel(INavigationService navigationService, IConfigurationManager configurationManager,
            ILocationSearchService locationSearchService, INetworkManager networkManager, IApplicationProperties applicationProperties)
        {
            _navigationService = navigationService;
            _configurationManager = configurationManager;
            _locationSearchService = locationSearchService;
            _networkManager = networkManager;
            _applicationProperties = applicationProperties;
            _dataService = DependencyService.Get<IDataService>();
        }

        /// <summary>
        /// The locations of this level.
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
        /// Names from the top down to the location of this level, e.g. "Site > Building"; empty at
        /// the top.
        /// </summary>
        public string LocationPath
        {
            get => _locationPath;
            set => SetProperty(ref _locationPath, value);
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public DelegateCommand LocationTappedCommand => _locationTappedCommand ?? (_locationTappedCommand =
            new DelegateCommand(OpenSelectedLocation, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Adds a location under the location of this level.
        /// </summary>
        public DelegateCommand AddLocationCommand => _addLocationCommand ?? (_addLocationCommand =
            new DelegateCommand(() => NavigateToAddEditLocationPage(false), () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Edits the location of this level; there is none at the top.
        /// </summary>
        public DelegateCommand EditLocationCommand => _editLocationCommand ?? (_editLocationCommand =
            new DelegateCommand(() => NavigateToAddEditLocationPage(true), () => !AlreadyHandlingTap && _parentLocation != null)
                .ObservesProperty(() => AlreadyHandlingTap));

        private async void OpenSelectedLocation()
        {
            if (SelectedLocation == null)
            {
                return;
            }

            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters { { "ParentIdInfo", SelectedLocation }, { "RefreshPage", true } };
            await _navigationService.NavigateAsync("SiteTreePage", parameters);
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// In add mode SelectedSiteId is the new location's parent (null at the top); in edit mode
        /// it is the location edited.
        /// </summary>
        private async void NavigateToAddEditLocationPage(bool isEditPage)
        {
            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters
            {
                { "SelectedSiteId", _parentLocation },
                { "IsEditPage", isEditPage },
                { "LocationPath", LocationPath }
            };
            await _navigationService.NavigateAsync("AddEditLocationPage", parameters);
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Reads all locations of the site again and keeps those whose parent is the location of
        /// this level.
        /// </summary>
        private void LoadLocations()
        {
            _allSiteLocations = _dataService.GetSiteLocations(null, _configurationManager.SiteDetailsResponseData.Id.ToString());
            var parentId = _parentLocation?.Id;
            if (parentId != null)
            {
                // The stored copy carries any edit just saved.
                _parentLocation = _allSiteLocations.FirstOrDefault(l => l.Id == parentId) ?? _parentLocation;
            }

            Locations = _allSiteLocations.Where(l => (l.ParentId ?? Guid.Empty) == (parentId ?? Guid.Empty)).ToList();
            LocationPath = _parentLocation == null ? string.Empty : string.Join(" > ",
                _locationSearchService.GetLocationPathOfThisLocation(_parentLocation, _allSiteLocations).Reverse()
                    .Select(l => l.Name).Concat(new[] { _parentLocation.Name }));
            EditLocationCommand.RaiseCanExecuteChanged();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// AddEditLocationPage comes back with MustSync and RefreshPage after a save.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            if (parameters.ContainsKey("ParentIdInfo"))
            {
                _parentLocation = parameters.GetValue<SiteLocation>("ParentIdInfo");
            }

            if (parameters.ContainsKey("MustSync") && parameters.GetValue<bool>("MustSync"))
            {
                _applicationProperties.SaveProperty("MustSync", true);
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
            }

            if (parameters.ContainsKey("RefreshPage") && parameters.GetValue<bool>("RefreshPage"))
            {
                LoadLocations();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
