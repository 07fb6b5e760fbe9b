/*
 * Loads the active incident types for the configured site card, then lets the user tap one to
 * start a new incident on the incident report page. Each time the page is navigated to, it records
 * the tour and location ids it was given and downloads the published forms for the incident types,
 * showing a loading indicator until the download ends. Those ids are held in fields and later
 * passed on when a type is tapped, so a tap depends on an earlier OnNavigatedTo having stored
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Multilingual.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class IncidentTypesListPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ILoggingService _loggingService;
        private readonly IDataService _dataService;
        private readonly ITranslator _translator;
        private readonly IAlertService _alertService;
        private readonly IFormRetriever _formRetriever;
        private readonly IMultilingual _multilingual;
        /// <summary>
        /// Default to Guid.Empty until OnNavigatedTo receives "TourId" or "LocationId", and are
        /// forwarded unchanged to the incident report page.
        /// </summary>
        private Guid _tourId;
        private Guid _locationId;
        private IList<DutyPageGridItem> _incidentTypes;
        private DutyPageGridItem _selectedIncidentType;

        public IncidentTypesListPageViewModel(INavigationService navigationService,
                                              ILoggingService loggingService,
                                              IActivityIndicatorService activityIndicatorService,
                                              IConfigurationManager configurationManager,
                                              ITranslator translator,
                                              IAlertService alertService,
                                              IXamarinFormsDeviceWrapper device,
                                              IFormRetriever formRetriever,
                                              IMultilingual multilingual)
        {
            _navigationService = navigationService;
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
            _alertService = alertService;
            _formRetriever = formRetriever;
            _multilingual = multilingual;

            _dataService = DependencyService.Get<IDataService>();
            // The site card id is stored as a string and parsed to int here, so a non-numeric
            // value makes int.Parse throw while the view model is built.
            IncidentTypes = _dataService.GetActiveIncidentTypes(int.Parse(configurationManager.PunchResponseData.SiteCardId), false);
        }

        public IList<DutyPageGridItem> IncidentTypes
        {
            get => _incidentTypes;
            set => SetProperty(ref _incidentTypes, value);
        }

        public DutyPageGridItem SelectedIncidentType
        {
            get => _selectedIncidentType;
            set => SetProperty(ref _selectedIncidentType, value);
        }

        private DelegateCommand<ItemTappedEventArgs> _incidentTypeTappedCommand;
        public DelegateCommand<ItemTappedEventArgs> IncidentTypeTappedCommand => _incidentTypeTappedCommand ?? (_incidentTypeTappedCommand = new DelegateCommand<ItemTappedEventArgs>(CreateNewIncident));

        /// <summary>
        /// Reads the type from SelectedIncidentType rather than from the tapped-item argument, so
        /// the binding must have set the selection before the command runs.
        /// </summary>
        private async void CreateNewIncident(ItemTappedEventArgs obj)
        {
            _loggingService.Trace($"Creating a new incident : Incident Type Id : {SelectedIncidentType.Id}");
            NavigationParameters navigationParams = new NavigationParameters {
                { "IncidentTypesListPage", true },
                { "IncidentTypesId", SelectedIncidentType.Id },
                { "incidentCondition", IncidentCondition.New },
                { "TourId", _tourId },
                { "LocationId", _locationId }
            };
            await _navigationService.NavigateAsync("IncidentReportPage", navigationParams);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Adds a flag to the parameters handed to the next page so that it can refresh its
            // tour UI.
            parameters.Add("UpdateTourPageUI", true);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            _activityIndicatorService.ShowLoading(true);

            // Going back does not end this method: the tour and location ids are still read and
            // the form download still runs.
            if (parameters.ContainsKey("GoBack") && (bool)parameters["GoBack"])
            {
                await _navigationService.GoBackAsync();
            }
            if (parameters.ContainsKey("TourId"))
            {
                _tourId = (Guid)parameters["TourId"];
            }

            if (parameters.ContainsKey("LocationId"))
            {
                _locationId = (Guid)parameters["LocationId"];
            }

            try
            {
                await DownloadIncidentTypeForms();
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        private async Task DownloadIncidentTypeForms()
        {
            var list = _dataService.GetIncTypeFormsPublishedIds();
            if (list != null)
            {
                // Keeps only entries that have a published id, so [5, null, 7] becomes [5, 7], and
                // one FormItem is then built for each.
                var downloadPublishedIds = list.Where(i => i.CurrentPublishedId.HasValue).Select(i => i.CurrentPublishedId).ToList();
                try
                {
                    // This return is inside the try, so with no ids nothing is retrieved and no
                    // toast is shown.
                    if (!downloadPublishedIds.Any())
                        return;

                    var forms = new List<FormItem>();
                    downloadPublishedIds.ForEach(id => forms.Add(new FormItem { PublishedId = id }));

                    // The null-conditionals let the code pass a null language code when the
                    // multilingual service or its culture is missing.
                    var currentLanguageCode = _multilingual?.CurrentCultureInfo?.TwoLetterISOLanguageName;
                    var result = await _formRetriever.RetrieveFormItemsForUserContext(currentLanguageCode, forms);
                    // Only the error flag on the second tuple item is checked; the first item is
                    // not used here.
                    if (result.Item2.IsError)
                    {
                        _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                    }
                }
                catch (OperationCanceledException ex)
                {
                    _loggingService.Warn($"DownloadIncForms=>: {ex.Message}");
                    _loggingService.Debug($"DownloadIncForms=>: {ex.StackTrace}");
                }
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            
        }
    }
}
