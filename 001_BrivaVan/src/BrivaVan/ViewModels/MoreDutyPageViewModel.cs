/*
 * Lists the site's incident types as grid items and opens the page of the tapped one. On every
 * arrival, OnNavigatedTo rebuilds IncidentTypes from the site card id of the current punch. A tap
 * runs GridItemTappedCommand, which maps the item's page name to a page class for the backend
 * version and then navigates with the item's own parameters. One AlreadyHandlingTap flag disables
 * the command while a navigation is under way.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Utilities;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Every active incident type of the site, not only the favourites the duty page shows. A tap
    /// opens its page as the duty page's grid does.
    /// </summary>
    public class MoreDutyPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IDutyPageGridItemSourceGenerator _dutyPageGridItemSourceGenerator;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IVersionedClassNameProvider _versionedClassNameProvider;
        private ObservableCollection<DutyPageGridItem> _incidentTypes;
        private DutyPageGridItem _selectedItem;
        private bool _alreadyHandlingTap;
        private DelegateCommand _gridItemTappedCommand;

        public MoreDutyPageViewModel(INavigationService navigationService, IConfigurationManager configurationManager,
            IDutyPageGridItemSourceGenerator dutyPageGridItemSourceGenerator, IApplicationProperties applicationProperties,
            IVersionedClassNameProvider versionedClassNameProvider)
        {
            _navigationService = navigationService;
            _configurationManager = configurationManager;
            _dutyPageGridItemSourceGenerator = dutyPageGridItemSourceGenerator;
            _applicationProperties = applicationProperties;
            _versionedClassNameProvider = versionedClassNameProvider;
        }

        public ObservableCollection<DutyPageGridItem> IncidentTypes
        {
            get => _incidentTypes;
            set => SetProperty(ref _incidentTypes, value);
        }

        public DutyPageGridItem SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Created on first read. ObservesProperty re-evaluates CanExecute whenever
        /// AlreadyHandlingTap changes, so the grid ignores a second tap until the first navigation
        /// returns.
        /// </summary>
        public DelegateCommand GridItemTappedCommand => _gridItemTappedCommand ?? (_gridItemTappedCommand =
            new DelegateCommand(NavigateToGridItemPage, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void NavigateToGridItemPage()
        {
            AlreadyHandlingTap = true;
            // An item without navigation info does nothing, but the flag below is still cleared.
            if (SelectedItem?.NavigationInfo != null)
            {
                // The stored backend version decides which versioned page class in BrivaVan.Views
                // the item's page name maps to.
                var backendVersion = (string)_applicationProperties.GetValueForKey("BackendVersion");
                var viewName = _versionedClassNameProvider.GetVersionedClassName(SelectedItem.NavigationInfo.PageName, "BrivaVan.Views", backendVersion);
                await _navigationService.NavigateAsync(viewName, SelectedItem.NavigationInfo.Parameters);
            }

            AlreadyHandlingTap = false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Reloaded on each arrival, so counts follow incidents reported meanwhile.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Cleared on every arrival, so the command starts enabled whatever state a previous
            // visit left.
            AlreadyHandlingTap = false;
            // int.Parse throws if the site card id is null or not a whole number, so the punch
            // data must be set before this page opens.
            var siteId = int.Parse(_configurationManager.PunchResponseData.SiteCardId);
            // A new collection replaces the old one and raises a property change, so the grid
            // rebinds.
            IncidentTypes = new ObservableCollection<DutyPageGridItem>(_dutyPageGridItemSourceGenerator.GetDutyPageGridItems(siteId, false));
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
