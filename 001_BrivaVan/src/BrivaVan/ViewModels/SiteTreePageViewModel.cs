using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Models.WebService;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// One level of the site's location tree: the children of a location, or the top-level
    /// locations when opened without "ParentIdInfo". A tap opens the next level; locations are
    /// added and edited on AddEditLocationPage. A site is chosen by its SIN: its details give the
    /// site database, which is synced and then listed.
    /// </summary>
    public class SiteTreePageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILocationSearchService _locationSearchService;
        private readonly INetworkManager _networkManager;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IDataService _dataService;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ITranslator _translator;
        private IList<SiteLocation> _allSiteLocations = new List<SiteLocation>();
        private SiteLocation _parentLocation;
        private IList<SiteLocation> _locations;
        private SiteLocation _selectedLocation;
        private string _locationPath;
        private string _sin;
        private bool _alreadyHandlingTap;
        private DelegateCommand _locationTappedCommand;
        private DelegateCommand _addLocationCommand;
        private DelegateCommand _editLocationCommand;
        private DelegateCommand _selectSiteCommand;

        /// <summary>
        /// The data service comes from the Xamarin.Forms DependencyService, as on
        /// AddEditLocationPage.
        /// </summary>
        public SiteTreePageViewModel(INavigationService navigationService, IConfigurationManager configurationManager,
            ILocationSearchService locationSearchService, INetworkManager networkManager, IApplicationProperties applicationProperties,
            IAppConfigWorkflow appConfigWorkflow, IFeatureBaseWorkflow featureBaseWorkflow, IAlertService alertService,
            IActivityIndicatorService activityIndicatorService, ITranslator translator)
        {
            _navigationService = navigationService;
            _configurationManager = configurationManager;
            _locationSearchService = locationSearchService;
            _networkManager = networkManager;
            _applicationProperties = applicationProperties;
            _dataService = DependencyService.Get<IDataService>();
            _appConfigWorkflow = appConfigWorkflow;
            _featureBaseWorkflow = featureBaseWorkflow;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
        }

        /// <summary>
        /// The SIN of the site to open.
        /// </summary>
        public string Sin
        {
            get => _sin;
            set => SetProperty(ref _sin, value);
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

        /// <summary>
        /// Gets the site's details for the SIN, then lists what is stored for it and syncs it.
        /// </summary>
        public DelegateCommand SelectSiteCommand => _selectSiteCommand ?? (_selectSiteCommand =
            new DelegateCommand(SelectSite, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void SelectSite()
        {
            if (!Sin.IsValidSin(_configurationManager.Config.SinLength, _configurationManager.Config.DuressCode))
            {
                await _alertService.DisplayAlertForCode(610);
                return;
            }

            try
            {
                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                // A site left with changes to sync is synced before the new one.
                _configurationManager.SetPreviousSiteConnectionInfo();
                var requestData = new SiteDetailsRequestData
                {
                    SIN = Sin,
                    UserAuthToken = (string)_applicationProperties.GetValueForKeyWithDefault("ManagerUserAuthToken", string.Empty, true)
                };
                var result = await _featureBaseWorkflow.RunNonUiWorkflow(() => _appConfigWorkflow.ManangerAppSiteDetailsWorkFlow(requestData), true);
                if (result.OperationDetail.IsError)
                {
                    await _alertService.DisplayAlertUsingErrorInfo(result.OperationDetail);
                    return;
                }

                _applicationProperties.SaveProperty("SiteLocationsDownloaded", false);
                LoadLocations();
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// The site's locations are listed again once its database has synced.
        /// </summary>
        private void SyncCompleted(object sender, SyncParams syncParams)
        {
            if (syncParams.DatabasePath == _configurationManager.GetCurrentAppPath())
            {
                _applicationProperties.SaveProperty("SiteLocationsDownloaded", true);
                LoadLocations();
            }
        }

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
            if (_configurationManager.SiteDetailsResponseData == null)
            {
                return;
            }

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
            ((ManagerApp)Application.Current).SyncCompleted -= SyncCompleted;
        }

        /// <summary>
        /// AddEditLocationPage comes back with MustSync and RefreshPage after a save.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            ((ManagerApp)Application.Current).SyncCompleted += SyncCompleted;
            if (parameters.ContainsKey("ParentIdInfo"))
            {
                _parentLocation = parameters.GetValue<SiteLocation>("ParentIdInfo");
            }

            if (parameters.ContainsKey("MustSync") && parameters.GetValue<bool>("MustSync"))
            {
                _applicationProperties.SaveProperty("MustSync", true);
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
            }

            // Coming back from a lower level shows what was edited there.
            LoadLocations();
            if (parameters.ContainsKey("RefreshPage") && parameters.GetValue<bool>("RefreshPage"))
            {
                // The site's locations are synced again after a new sign-in.
                if (!(bool)_applicationProperties.GetValueForKeyWithDefault("SiteLocationsDownloaded", false, true))
                {
                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
                }
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
