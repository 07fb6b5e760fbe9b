/*
 * Drives a page for creating or updating an incident report. It loads the incident type's statuses
 * and capture options, and lets the user attach photos, video, a comment and a site location,
 * either picked from a list or matched from a scanned QR or NFC tag. Navigation parameters set its
 * state: OnNavigatingTo and OnNavigatedTo read incident, condition, photo, comment, location and
 * tour values, then set up the linked form and location rows, and OnNavigatedFrom passes the
 * incident type or tour back. Saving builds an incident record from the page fields, gets a GPS
 * fix, runs the save workflow, and then either goes back or reloads the page by calling its own
 * navigation handlers with the saved incident. The AlreadyHandlingTap flag disables most commands
 * while one is running, and a shared last-tap time limits how soon a save or form navigation can
 * repeat.
 */
using Plugin.Multilingual;
using Plugin.Multilingual.Abstractions;

using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Features;
using BrivaVan.Features.Form;
using BrivaVan.Features.Duty;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Unity;
using Xamarin.Forms;
using System.ComponentModel;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Implements INavigationAware, so the navigation service calls OnNavigatedTo and
    /// OnNavigatedFrom. ReloadUI also calls OnNavigatingTo and OnNavigatedTo directly to refresh
    /// the page after a save.
    /// </summary>
    public class IncidentReportPageViewModel : BindableBase, INavigationAware
    {
        readonly IMediaService _mediaService;
        readonly INavigationService _navigationService;
        /// <summary>
        /// Always holds at least one item with an empty PhotoPath as a placeholder. PhotoCount
        /// counts only items with a non-empty path, so a list of the placeholder plus two photos
        /// gives a count of 2.
        /// </summary>
        ObservableCollection<PhotoItem> _photosList;
        /// <summary>
        /// Set by TakeVideo. VideoCount becomes 1 only when a non-empty path comes back.
        /// </summary>
        string _videoPath;
        readonly IDataService _dataService;
        TranslatedIncidentTypes _incidentTypes;
        readonly INetworkManager _networkManager;
        readonly IApplicationProperties _applicationProperties;
        readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Read once from the configuration manager at construction. GetCurrentIncident uses this
        /// copy, while the other methods read _configurationManager.PunchResponseData each time
        /// they run.
        /// </summary>
        readonly PunchResponseData _punchResponseData;
        readonly IAlertService _alertService;
        readonly ITranslator _translator;
        readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        readonly ILoggingService _loggingService;
        readonly ISaveIncidentWorkflow _saveIncidentWorkflow;
        readonly IFormRetriever _formSchemaRetriever;
        readonly ILocationProvider _locationProvider;
        readonly IXamarinFormsDeviceWrapper _device;
        readonly IMultilingual _multilingual;
        /// <summary>
        /// Supplies the delay that SaveIncident waits on after showing the loading indicator.
        /// </summary>
        readonly ITask _Task;
        readonly ILoadFormWorkflow _loadFormWorkflow;
        readonly INfcScannerService _nfcScannerService;
        readonly IScannerService _scannerService;
        readonly IMessagingCenter _messagingCenter;
        IActivityIndicatorService _activityIndicatorService;
        /// <summary>
        /// Set to true after a successful save. OnNavigatedFrom sends it as ReloadBriefingPage to
        /// the page being navigated to.
        /// </summary>
        bool _briefingRequiredReload = false;
        /// <summary>
        /// Negative because it is added to UtcNow. A save is accepted only if the last accepted
        /// save was more than 5 seconds ago, or if the selected status has changed since then.
        /// </summary>
        const int _tappingTimeoutSeconds = -5;
        /// <summary>
        /// Same scheme for form navigation: a tap is handled only when _lastTapped is more than 2
        /// seconds in the past.
        /// </summary>
        const int _tappingNavigateTimeoutSeconds = -2;
        readonly ILocationSearchService _locationSearchService;

        /// <summary>
        /// Recomputed on every OnNavigatedTo from the NavigateFromTour parameter. OnNavigatedFrom
        /// then sends tour details instead of the incident type id.
        /// </summary>
        private bool _navigatedFromTour = false;
        /// <summary>
        /// True when the page was reached from the incident types list. A successful save then
        /// always goes back instead of reloading.
        /// </summary>
        private bool _isFromIncidentTypesPage;

        /// <summary>
        /// Filled by SetupLocationControl from the duty's site card. HandleNewTag searches it, and
        /// LocationSelectionPage receives it as its list.
        /// </summary>
        IList<SiteLocation> _siteLocations;
        /// <summary>
        /// Holds a Guid as text. It is set only from a location's Id, and GetCurrentIncident parses
        /// it back. Null or empty means no location is attached.
        /// </summary>
        string _locationId;
        public FormItem IncFormItem;
        /// <summary>
        /// Guid.Empty means the incident is not part of a tour. In that case the location arrow can
        /// be shown, and the saved incident gets a null TourId.
        /// </summary>
        Guid _tourId = Guid.Empty;
        /// <summary>
        /// Starts at MinValue so the first save or form tap always passes the time checks.
        /// </summary>
        DateTime _lastTapped = DateTime.MinValue;

        /// <summary>
        /// Unity picks this constructor. The data service and the NFC scanner are resolved through
        /// the Xamarin DependencyService; every other stored dependency comes from the parameters.
        /// </summary>
        [InjectionConstructor]
        public IncidentReportPageViewModel(IMediaService mediaService, INavigationService navigationService,
            IAlertService alertService, IActivityIndicatorService activityIndicatorService,
            INetworkManager networkManager, IJsonManager jsonManager, IApplicationProperties applicationProperties,
            ILoggingService loggingService, ITranslator translator, IFeatureBaseWorkflow featureBaseWorkflow,
            ILocationProvider locationProvider, ICheckCallPunchWorkflow checkCallPunchWorkflow,
            IFormRetriever formSchemaRetriever, ISaveIncidentWorkflow saveIncidentWorkflow,
            IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager,
            IMultilingual multilingual, ITask task, ILoadFormWorkflow loadFormWorkflow,
            IScannerService scannerService, IMessagingCenter messagingCenter,
            ILocationSearchService locationSearchService)
        {
            _mediaService = mediaService;
            _navigationService = navigationService;
            _dataService = DependencyService.Get<IDataService>();
            _networkManager = networkManager;
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            // Taken before any navigation happens. A later change to the configuration manager's
            // PunchResponseData is not seen by GetCurrentIncident.
            _punchResponseData = _configurationManager.PunchResponseData;
            _alertService = alertService;
            _translator = translator;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _saveIncidentWorkflow = saveIncidentWorkflow;
            // The one-item placeholder list that the photo counting code depends on.
            _photosList = new ObservableCollection<PhotoItem> { new PhotoItem { PhotoPath = string.Empty } };
            _activityIndicatorService = activityIndicatorService;
            _formSchemaRetriever = formSchemaRetriever;
            _locationProvider = locationProvider;
            _device = device;
            _Task = task;
            _loadFormWorkflow = loadFormWorkflow;
            _multilingual = multilingual;
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _scannerService = scannerService;
            _messagingCenter = messagingCenter;
            _locationSearchService = locationSearchService;
        }

        /// <summary>
        /// Takes every stored dependency as a parameter, including the data service and the NFC
        /// scanner that the other constructor resolves itself.
        /// </summary>
        public IncidentReportPageViewModel(IMediaService mediaService, INavigationService navigationService,
            ISyncService syncService, INetworkManager networkManager, IApplicationProperties applicationProperties,
            IAlertService alertService, IActivityIndicatorService activityIndicatorService, ITranslator translator,
            IFeatureBaseWorkflow featureBaseWorkflow, ILoggingService loggingService,
            ISaveIncidentWorkflow saveIncidentWorkflow, IDataService dataService,
            IFormRetriever formSchemaRetriever, ILocationProvider locationProvider,
            IXamarinFormsDeviceWrapper device, IConfigurationManager configurationManager,
            ICredentials credentials, IJsonManager jsonManager, IDutyPunchWorkflow dutyPunchWorkflow,
            IHeartbeatOperation heartbeatOperation, ICheckCallPunchWorkflow checkCallPunchWorkflow,
            ICheckCallUiService checkCallUiService, IMultilingual multilingual, ITask task,
            ILoadFormWorkflow loadFormWorkflow, INfcScannerService nfcScannerService,
            IScannerService scannerService, IMessagingCenter messagingCenter,
            ILocationSearchService locationSearchService)
        {
            _mediaService = mediaService;
            _navigationService = navigationService;
            _dataService = dataService;
            _networkManager = networkManager;
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _punchResponseData = _configurationManager.PunchResponseData;
            _alertService = alertService;
            _translator = translator;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _saveIncidentWorkflow = saveIncidentWorkflow;
            _photosList = new ObservableCollection<PhotoItem> { new PhotoItem { PhotoPath = string.Empty } };
            _activityIndicatorService = activityIndicatorService;
            _formSchemaRetriever = formSchemaRetriever;
            _locationProvider = locationProvider;
            _device = device;
            _Task = task;
            _loadFormWorkflow = loadFormWorkflow;
            _multilingual = multilingual;
            _nfcScannerService = nfcScannerService;
            _scannerService = scannerService;
            _messagingCenter = messagingCenter;
            _locationSearchService = locationSearchService;
        }

        /// <summary>
        /// Loaded by GetStatuses for the current incident type. SelectedIndex and SelectedItem
        /// point into this list.
        /// </summary>
        private IList<TranslatedStatus> _statuses;
        public IList<TranslatedStatus> Statuses
        {
            get => _statuses;
            set => SetProperty(ref _statuses, value);
        }

        private TranslatedStatus _selectedItem;
        public TranslatedStatus SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        /// <summary>
        /// Backing field for the flag that the Submit, CreateNew, History, Form, Location, QR and
        /// NFC commands observe. Their CanExecute is false while it is set.
        /// </summary>
        private bool _alreadyHandlingTap;

        /// <summary>
        /// Changed through SetProperty, so the change notification makes each observing command
        /// re-query CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Set from the current culture's two-letter ISO code in SetupFormControls, when a form is
        /// present.
        /// </summary>
        string languageCode = "";
        string LanguageCode
        {
            get => languageCode;
            set => languageCode = value;
        }

        DelegateCommand<ItemTappedEventArgs> _takeVideoCommand;
        /// <summary>
        /// Created on first access and reused after that. The same pattern is used for every
        /// command below.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> TakeVideoCommand => _takeVideoCommand ?? (_takeVideoCommand = new DelegateCommand<ItemTappedEventArgs>(TakeVideo));

        /// <summary>
        /// Leaves _videoPath and VideoCount as they were only when the media service returns a null
        /// or empty path. Any other result sets VideoCount to 1.
        /// </summary>
        async void TakeVideo(ItemTappedEventArgs obj)
        {
            _videoPath = await _mediaService.TakeVideo();
            if (!string.IsNullOrEmpty(_videoPath))
            {
                VideoCount = 1;
            }
        }

        DelegateCommand<ItemTappedEventArgs> _navigateToPhotosCollectionCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToPhotosCollectionCommand =>
            _navigateToPhotosCollectionCommand ??
            (_navigateToPhotosCollectionCommand =
                 new DelegateCommand<ItemTappedEventArgs>(NavigateToPhotosCllectionPageAsync));

        /// <summary>
        /// Passes the live photo list and a title with special characters removed to the photos
        /// page. When a "photos" parameter arrives back, OnNavigatedTo takes that collection as the
        /// new list.
        /// </summary>
        async void NavigateToPhotosCllectionPageAsync(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Navigating to Incident photos");

            string titleWithoutSpaces = Title.RemoveSpecialChars();

            NavigationParameters parameters = new NavigationParameters
            {
                { "photos", _photosList },
                { "TitleWithoutSpaces", titleWithoutSpaces },
                { "SERVICE_TYPE", ServiceType.Incident },
            };

            await _navigationService.NavigateAsync("PhotosCollectionPage", parameters);
        }


        private string _subjectLine;
        public string SubjectLine
        {
            get => _subjectLine;
            set => SetProperty(ref _subjectLine, value);
        }

        private int _photoCount;
        public int PhotoCount
        {
            get => _photoCount;
            set => SetProperty(ref _photoCount, value);
        }

        private int _videoCount;
        public int VideoCount
        {
            get => _videoCount;
            set => SetProperty(ref _videoCount, value);
        }


        private string _comment;
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        private string _submitButtonText;
        public string SubmitButtonText
        {
            get => _submitButtonText;
            set => SetProperty(ref _submitButtonText, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public FormSummaryItem FormSummary { get; set; } = new FormSummaryItem();

        private bool _formsIsEnabled;
        public bool FormsIsEnabled
        {
            get => _formsIsEnabled;
            set => SetProperty(ref _formsIsEnabled, value);
        }

        private string _formArrowText = "icon-arrow-right3";

        public string FormArrowText
        {
            get => _formArrowText;
            set => SetProperty(ref _formArrowText, value);
        }

        private bool _formsArrowVisibility;
        public bool FormsArrowVisibility
        {
            get => _formsArrowVisibility;
            set => SetProperty(ref _formsArrowVisibility, value);
        }


        private string _locationArrowText = "icon-arrow-right3";

        public string LocationArrowText
        {
            get => _locationArrowText;
            set => SetProperty(ref _locationArrowText, value);
        }

        private bool _locationVisibility;

        public bool LocationVisibility
        {
            get => _locationVisibility;
            set => SetProperty(ref _locationVisibility, value);
        }

        private bool _locationArrowVisibility;

        public bool LocationArrowVisibility
        {
            get => _locationArrowVisibility;
            set => SetProperty(ref _locationArrowVisibility, value);
        }

        DelegateCommand<ItemTappedEventArgs> _navigateToCommentsPageCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToCommentsPageCommand =>
            _navigateToCommentsPageCommand ??
            (_navigateToCommentsPageCommand =
                 new DelegateCommand<ItemTappedEventArgs>(NavigateToCommentsPageAsync));

        /// <summary>
        /// Sends the current comment to CommentsPage. When a "comment" parameter arrives back,
        /// OnNavigatedTo stores it in Comment.
        /// </summary>
        async void NavigateToCommentsPageAsync(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Navigating to Comments page");
            string comment = Comment;
            var navigationParameters = new NavigationParameters
            {
                { "comment", comment }
            };

            await _navigationService.NavigateAsync("CommentsPage", navigationParameters);
        }

        /// <summary>
        /// Runs when this page is left. Prism adds these parameters to the ones the next page
        /// receives.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Detaches the handler that SetupLocationControl attaches, so each visit leaves at
            // most one subscription. Removing a handler that is not attached has no effect on a C#
            // event.
            _nfcScannerService.NewTag -= HandleNfcTag;

            // Outside a tour the incident type id goes back. Inside a tour the tour flag and id go
            // back instead.
            if (!_navigatedFromTour)
                parameters.Add("IncidentTypesId", IncidentTypeId);
            else
            {
                parameters.Add("NavigateFromTour", true);
                parameters.Add("TourId", _tourId);
            }
            parameters.Add("ReloadBriefingPage", _briefingRequiredReload);
        }

        /// <summary>
        /// Reads each known parameter in turn, then sets up the form and location rows and finally
        /// the ownership alert. The order matters: the condition branches set IncidentTypeId and
        /// IncidentId, which SetupIncidentForm then uses.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // After going back, execution still continues through the remaining steps of this
            // method.
            if (parameters.ContainsKey("GoBack") && (bool)parameters["GoBack"])
                await _navigationService.GoBackAsync();

            // Filled when LocationSelectionPage returns a choice. It overrides any location shown
            // before.
            if (parameters.ContainsKey("LocationFromLocationSelectionPage"))
            {
                SiteLocation location =
                    (SiteLocation)parameters["LocationFromLocationSelectionPage"];
                LocationTitle = location.Name;
                _locationId = location.Id.ToString();
            }

            if (parameters.ContainsKey("comment"))
                Comment = (string)parameters["comment"];

            // Replaces the photo list with the collection the photos page returned, then recounts
            // the entries that have a path.
            if (parameters.ContainsKey("photos"))
            {
                _photosList = (ObservableCollection<PhotoItem>)parameters["photos"];
                PhotoCount = _photosList.Count(a => !string.IsNullOrEmpty(a.PhotoPath));
            }

            // Sets the button visibility and the submit text first, then runs the setup for the
            // condition. Any condition other than New or the enum default takes neither branch and
            // relies on fields set earlier, for example by OnNavigatingTo during ReloadUI.
            if (parameters.ContainsKey("incidentCondition"))
            {
                Condition = (IncidentCondition)parameters["incidentCondition"];
                SetCreateNewButtonVisibility();
                EnableTitleEditing();

                if (Condition == IncidentCondition.New)
                {
                    // IncidentTypesId must be present or the cast throws. LocationId is optional,
                    // and Guid.Empty means no location is preselected.
                    SetupNewIncidentConditionUI((int)parameters["IncidentTypesId"], parameters.ContainsKey("LocationId") ? (Guid)parameters["LocationId"] : Guid.Empty);
                }
                else if (Condition == default(IncidentCondition))
                {
                    SetupExistingConditionUI((int)parameters["IncidentTypesId"]);
                }
            }

            if (parameters.ContainsKey("TourId"))
                _tourId = (Guid)parameters["TourId"];

            // Defaults to false when the key is absent, so each arrival without the flag clears a
            // previous tour state.
            _navigatedFromTour = parameters.ContainsKey("NavigateFromTour") ? parameters.GetValue<bool>("NavigateFromTour") : false;
            _isFromIncidentTypesPage = parameters.ContainsKey("IncidentTypesListPage") ? parameters.GetValue<bool>("IncidentTypesListPage") : false;

            // Started without await, so location setup and the alert below do not wait for the
            // form to load.
            SetupIncidentForm();
            SetupLocationControl();

            if (parameters.ContainsKey("ToShowIncidentAlert"))
                await SetupIncidentAlertForDifferentEmployee();
        }

        /// <summary>
        /// Compares the incident's owner with the employee on duty and asks whether to share the
        /// incident. Choosing No leaves the page. Any exception, including a failed lookup, is
        /// logged as a missing incident and the page stays open.
        /// </summary>
        async Task SetupIncidentAlertForDifferentEmployee()
        {
            try
            {
                Incident incident = _dataService.GetIncidentThroughIncidentId(IncidentId);
                // Skipped when the incident has no owner or no punch data is available.
                if (incident.EmployeeId != null && _configurationManager.PunchResponseData != null)
                {
                    if (incident.EmployeeId != _configurationManager.PunchResponseData.EmployeeId)
                    {
                        bool shareTask = await _alertService.DisplayAlertAsync(_translator.GetValue("ConfirmationRequired"), _translator.GetValue("ShareIncidentAlert"), _translator.GetValue("Yes"), _translator.GetValue("No"));
                        if (!shareTask) await _navigationService.GoBackAsync();
                    }
                }
            }
            catch (Exception)
            {
                _loggingService.Trace("Incident did not exist");
            }
        }

        /// <summary>
        /// Looks up the first form for this employee, duty, incident type and incident, and stores
        /// it in IncFormItem for the rest of the page. int.Parse throws on a non-numeric DutyId,
        /// and only OperationCanceledException is caught below.
        /// </summary>
        async Task SetupIncidentForm()
        {
            IncFormItem = _dataService
                                  .GetForms(_configurationManager.PunchResponseData.EmployeeId,
                                            int.Parse(_configurationManager.PunchResponseData.DutyId),
                                            DataService.FormTypeQuery.Incident,
                                            IncidentTypeId,
                                            IncidentId)?.FirstOrDefault();

            // A null EmployeeId means no one holds the form. A different id hides the form row and
            // skips the rest of the setup.
            if (IncFormItem?.EmployeeId != null
            && IncFormItem?.EmployeeId != _configurationManager.PunchResponseData.EmployeeId)
            {
                _alertService.DisplayToast(_translator.GetValue("LockedByAnotherUser"), 6000);
                FormsVisibility = false;
                return;
            }

            try
            {
                // The three flags are: the incident already has an Id, the form has a published
                // id, and the form's status is Completed.
                await SetupFormControls(IncidentId != new Guid(), IncFormItem?.PublishedId != null, IncFormItem?.Status == FormState.Completed);
            }
            catch (OperationCanceledException e)
            {
                _loggingService?.Warn("SetupIncidentForm=>: " + e.Message);
                _loggingService?.Debug("SetupIncidentForm=>: " + e.StackTrace);
            }
        }


        /// <summary>
        /// Shows the location arrow only for a new incident outside a tour, and shows the location
        /// row for a new incident or one that already has a location. For example, an existing
        /// incident with a location shows the row but no arrow, and the QR button is hidden.
        /// </summary>
        void SetupLocationControl()
        {
            LocationArrowVisibility = Condition == IncidentCondition.New && _tourId == Guid.Empty;
            LocationVisibility = Condition == IncidentCondition.New || !string.IsNullOrEmpty(_locationId);

            if (LocationVisibility)
            {
                _siteLocations = _dataService.GetSiteLocations(null, _configurationManager.PunchResponseData.SiteCardId);
                // Hides the row again when the site has no locations.
                LocationVisibility = _siteLocations.Any();
            }

            if (LocationArrowVisibility)
            {
                QrButtonVisibility = true;

                // Paired with the unsubscribe in OnNavigatedFrom, so NFC tags are handled only
                // while the location can be changed.
                _nfcScannerService.NewTag += HandleNfcTag;
                // The NFC button is set only on iOS, where it needs a reader that is both
                // available and enabled. On other platforms its value stays as it was.
                if (_device.RuntimePlatform == _device.iOS)
                    NfcButtonVisibility = _nfcScannerService.IsAvailable && _nfcScannerService.IsEnable;
            }
            else
            {
                QrButtonVisibility = false;
            }
        }

        /// <summary>
        /// Sets the form row from three flags. For example, a started incident with an incomplete
        /// form gives a visible, enabled row with an arrow icon. A completed form gives a disabled
        /// row with a checkmark. Without a form the method returns before loading anything.
        /// </summary>
        async Task SetupFormControls(bool incidentStarted, bool hasForm, bool formIsCompleted)
        {
            FormsVisibility = hasForm;
            FormsIsEnabled = hasForm && incidentStarted && !formIsCompleted;
            FormsArrowVisibility = incidentStarted || formIsCompleted;
            FormArrowText = formIsCompleted ? "icon-checkmark" : "icon-arrow-right3";

            if (!hasForm)
                return;

            try
            {
                // Wrapped because some multilingual platforms throw NotImplementedException. The
                // error is logged and the previous code is kept.
                LanguageCode = _multilingual?.CurrentCultureInfo?.TwoLetterISOLanguageName;
            }
            catch (NotImplementedException ex)
            {
                _loggingService?.Error("CrossMultilingual Not Implemented : " + ex.Message);
            }

            try
            {
                await PopulateUI();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService?.Warn("SetupFormControls=>: " + ex.Message);
                _loggingService?.Debug("SetupFormControls=>: " + ex.StackTrace);
                // Rethrown so that SetupIncidentForm logs the cancellation as well.
                throw ex;
            }
        }

        /// <summary>
        /// Loads IncFormItem through the workflow with the loading indicator shown. Title and
        /// summary are filled only when the load reports LoadOk, and the finally block hides the
        /// indicator even after a cancellation.
        /// </summary>
        async Task PopulateUI()
        {
            try
            {
                _activityIndicatorService.ShowLoading(true, null);
                FormRetriever.FormLoadState loadState = await _loadFormWorkflow.LoadForm(IncFormItem, true);

                if (loadState == FormRetriever.FormLoadState.LoadOk)
                {
                    FormTitle = IncFormItem?.Title;
                    InitialiseFormSummary(IncFormItem?.QuestionItems);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService?.Warn("PopulateUI=>: " + ex.Message);
                _loggingService?.Debug("PopulateUI=>: " + ex.StackTrace);
                throw ex;
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false, null);
            }
        }

        /// <summary>
        /// Fills the summary counts. A null list leaves the previous counts in place. For example,
        /// five questions with two answered, one optional left open and two mandatory left open,
        /// one of them marked not applicable, give Answered 2, Unanswered 1 and Mandatory 1.
        /// SaveIncident uses MandatoryCount to block closing.
        /// </summary>
        void InitialiseFormSummary(IEnumerable<QuestionItem> questionItems)
        {
            if (questionItems != null)
            {
                FormSummary.AnsweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.Answered);
                FormSummary.UnansweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredNonMandatory);
                FormSummary.MandatoryCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredMandatory && !qi.NotApplicable);
            }
        }

        private string _formTitle;
        public string FormTitle
        {
            get => _formTitle;
            set => SetProperty(ref _formTitle, value);
        }

        /// <summary>
        /// Fixed English text shown until a location is selected or loaded. It is not passed
        /// through the translator.
        /// </summary>
        private string _locationTitle = "No Location Assigned";

        public string LocationTitle
        {
            get => _locationTitle;
            set => SetProperty(ref _locationTitle, value);
        }

        /// <summary>
        /// Handles the default condition. It fetches an incident using the id passed in and stops
        /// if none is found, then replaces IncidentTypeId with the incident's own type before
        /// loading statuses and capture options.
        /// </summary>
        void SetupExistingConditionUI(int incidentTypeId)
        {
            IncidentTypeId = incidentTypeId;
            Incident currentIncident = _dataService?.GetIncident(IncidentTypeId);

            if (currentIncident == null)
                return;

            IncidentTypeId = currentIncident.IncidentTypeId;
            GetStatuses(IncidentTypeId, false);
            _incidentTypes = _dataService?.GetIncidentType(currentIncident.IncidentTypeId);

            if (_incidentTypes == null)
                return;

            VideoCaptureEnabled = _incidentTypes.Video;
            PhotoCaptureEnabled = _incidentTypes.Image;
            SubjectLine = currentIncident.Title;
            Title = _incidentTypes.IncidentTitle;
            IncidentId = currentIncident.Id;

            if (currentIncident.LocationId != null)
            {
                ServiceDelivery_Location location = _dataService?.GetSiteLocation(currentIncident.LocationId.ToString());

                if (location != null)
                {
                    LocationTitle = location.Name;
                    _locationId = location.Id.ToString();
                }
            }

            ServiceDelivery_Status status = _dataService?.GetStatus(IncidentId);
            // FindIndex gives -1 when the stored status is not in the list. For example, with
            // statuses [Open, Closed] and a stored Closed, the index is 1.
            SelectedIndex = Statuses != null && status != null ?
                Statuses.ToList().FindIndex(0, a => a.Id == status.Id) : 0;
            // An index of -1 falls back to the first status for SelectedItem, while SelectedIndex
            // keeps -1.
            SelectedItem = Statuses?[SelectedIndex >= 0 ? SelectedIndex : 0];

            LogsButtonVisibility = true;
        }

        /// <summary>
        /// Handles a new incident. It loads the statuses allowed for new incidents and preselects
        /// the first one, so the list must not be empty. It also preselects a location when a valid
        /// LocationId was given.
        /// </summary>
        void SetupNewIncidentConditionUI(int incidentTypeId, Guid locationId)
        {
            IncidentTypeId = incidentTypeId;
            _incidentTypes = _dataService.GetIncidentType(IncidentTypeId);

            GetStatuses(incidentTypeId, true);
            Title = _incidentTypes.IncidentTitle;
            SubjectLine = Title;
            VideoCaptureEnabled = _incidentTypes.Video;
            PhotoCaptureEnabled = _incidentTypes.Image;
            SelectedItem = Statuses[0];
            if (locationId != Guid.Empty)
            {
                var location = _dataService.GetSiteLocation(locationId.ToString());
                if (location != null)
                {
                    _locationId = location.Id.ToString();
                    LocationTitle = location.Name;
                }
            }

            LogsButtonVisibility = false;
        }

        /// <summary>
        /// Shared by every GetStatuses call and reset to zero only by a success.
        /// </summary>
        private int _attempt = 0;
        private const int MAX_ATTEMPTS = 3;

        /// <summary>
        /// Retries by calling itself until three attempts have been made in a row. For example, two
        /// failures and then a success set Statuses and reset the counter. Three failures leave
        /// Statuses as it was, and the counter stays at 3.
        /// </summary>
        void GetStatuses(int incidentTypeId, bool isNew)
        {
            try
            {
                Statuses = _dataService.GetStatuses(incidentTypeId, isNew);
                _attempt = 0;
            }
            catch (Exception e)
            {
                _attempt++;
                _loggingService.Debug("Get Statuses exception" + e.Message);
                _loggingService.Trace("Get Statuses exception" + e.Message);
                if (_attempt < MAX_ATTEMPTS) GetStatuses(incidentTypeId, isNew);
            }
        }

        /// <summary>
        /// Copies an incident passed under "incident" into the page before it is shown: type,
        /// statuses, capture options, title, Id and location. The status selection is then posted
        /// to the main thread.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("incident"))
            {
                if (parameters["incident"] is Incident currentIncident)
                {
                    IncidentTypeId = currentIncident.IncidentTypeId;
                    GetStatuses(IncidentTypeId, false);

                    _incidentTypes = _dataService.GetIncidentType(currentIncident.IncidentTypeId);
                    VideoCaptureEnabled = _incidentTypes.Video;
                    PhotoCaptureEnabled = _incidentTypes.Image;
                    SubjectLine = currentIncident.Title;
                    Title = _incidentTypes.IncidentTitle;

                    IncidentId = currentIncident.Id;

                    if (currentIncident.LocationId != null)
                    {
                        ServiceDelivery_Location location = _dataService.GetSiteLocation(currentIncident.LocationId.ToString());

                        if (location != null)
                        {
                            LocationTitle = location.Name;
                            _locationId = location.Id.ToString();
                        }
                    }
                }

                // Runs whenever the key exists, even when the value is not an Incident. In that
                // case the current IncidentId is used.
                ServiceDelivery_Status status = _dataService.GetStatus(IncidentId);

                if (status != null)
                {
                    // Deferred to the main thread. Statuses must be non-null by the time this
                    // runs.
                    _device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedIndex = Statuses.ToList().FindIndex(0, a => a.Id == status.Id);

                        // Guards against the -1 that FindIndex returns when the status is not in
                        // the list. SelectedItem then keeps its previous value.
                        if (SelectedIndex >= 0 && SelectedIndex < Statuses.Count)
                        {
                            SelectedItem = Statuses[SelectedIndex];
                        }
                    });
                }

                LogsButtonVisibility = true;
            }
        }

        /// <summary>
        /// Guid.Empty marks an incident that has not been saved yet. SetupIncidentForm and
        /// GetCurrentIncident both branch on this.
        /// </summary>
        private Guid _incidentId = Guid.Empty;

        public Guid IncidentId
        {
            get => _incidentId;
            set => SetProperty(ref _incidentId, value);
        }

        private int _incidentTypeId;
        public int IncidentTypeId
        {
            get => _incidentTypeId;
            set => SetProperty(ref _incidentTypeId, value);
        }

        private bool _isNewReport = false;

        public bool IsNewReport
        {
            get => _isNewReport;
            set => SetProperty(ref _isNewReport, value);
        }

        /// <summary>
        /// The status used by the last save that reached the workflow, whether or not that save
        /// succeeded. A different status lets the next save skip the 5-second wait.
        /// </summary>
        private TranslatedStatus _lastStatus;
        private DelegateCommand _submitButtonTappedCommand;
        public DelegateCommand SubmitButtonTappedCommand => _submitButtonTappedCommand ?? (_submitButtonTappedCommand = new DelegateCommand(ExecuteSave, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        async void ExecuteSave()
        {
            await SaveIncident();
        }

        /// <summary>
        /// Validates the input, runs the save workflow and records the tap. The finally block then
        /// goes back or reloads and requests a background sync, but only when nothing failed.
        /// </summary>
        async Task SaveIncident()
        {
            bool canGoBack = false;
            bool errorOccur = false;
            try
            {
                AlreadyHandlingTap = true;

                // Example: an Open save at 10:00:00 followed by another Open tap at 10:00:03 is
                // refused, because 10:00:00 is not before 09:59:58. Switching to Closed at
                // 10:00:03 is accepted, and so is any tap after 10:00:05.
                if (_lastTapped < DateTime.UtcNow.AddSeconds(_tappingTimeoutSeconds) || (_lastStatus != null && _lastStatus.StatusConstantId != SelectedItem?.StatusConstantId))
                {
                    _device.BeginInvokeOnMainThread(() =>
                    {
                        _activityIndicatorService.ShowLoading(true, null);
                    });

                    // The short pause after the loading indicator is shown.
                    await _Task.Delay(500);
                    if (SelectedItem is null)
                    {
                        await _alertService.DisplayAlertWithTitle(_translator.GetValue("StatusIsMissing"));
                        _loggingService.Debug("Status is missing");
                        errorOccur = true;
                        return;
                    }

                    // Closed and Note end the page after a successful save. Other statuses keep
                    // the page open and reload it.
                    canGoBack = SelectedItem.StatusConstantId == (int)BrivaVanConstants.ServiceStatus.Closed ||
                                SelectedItem.StatusConstantId == (int)BrivaVanConstants.ServiceStatus.Note;

                    if (string.IsNullOrWhiteSpace(SubjectLine))
                    {
                        _alertService.DisplayToast(_translator.GetValue("TitleIsMissing"),
                            6000);
                        _loggingService.Debug("Title is missing");
                        errorOccur = true;
                        return;
                    }

                    // Closing is blocked while mandatory questions are unanswered; not-applicable
                    // ones are already left out of MandatoryCount. errorOccur is set on this
                    // path, so the finally block neither goes back, reloads nor requests a sync.
                    if (SelectedItem.StatusConstantId == (int)BrivaVanConstants.ServiceStatus.Closed && FormSummary?.MandatoryCount > 0)
                    {
                        canGoBack = false;
                        errorOccur = true;
                        NavigateToFormsPage();
                        _alertService.DisplayNotification(_translator.GetValue("MandatoryPrompt"));
                        return;
                    }

                    // Resumes on the captured context, so the property updates that follow run
                    // where the UI expects them.
                    var result = await RunNonUiSaveIncidentWorkflow().ConfigureAwait(true);

                    await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true);

                    // After a successful save the incident has an Id, so a form that is not
                    // complete becomes reachable.
                    if (result.OperationDetail.IsError == false)
                    {
                        if (IncFormItem?.Status != FormState.Completed)
                        {
                            FormsIsEnabled = true;
                            FormsArrowVisibility = true;
                            FormArrowText = "icon-arrow-right3";
                        }
                        else // Form Complete
                        {
                            FormArrowText = "icon-checkmark";
                        }

                        _briefingRequiredReload = true;
                        // Clears the backing field directly, so no change notification is raised.
                        // The next save sends an empty comment unless CommentsPage returns a new
                        // one.
                        _comment = string.Empty;
                        // Drops the photos that were just sent, so they are not attached again.
                        UpdatePhotoCount();
                    }
                    else
                    {
                        errorOccur = true;
                    }

                    // Logs the previous tap time, before it is overwritten below.
                    _loggingService.Trace($@"Timer: {_lastTapped.ToLongTimeString()}");

                    // Recorded even when the workflow reported an error, so the 5-second wait also
                    // applies after a failed save.
                    _lastStatus = SelectedItem;
                    _lastTapped = DateTime.UtcNow;

                    return;
                }

                // When click too fast
                errorOccur = true;
                // Reached only when the tap falls inside the 5-second window and the status is
                // unchanged.
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TryAgain"));
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("Operation canceled exception SaveIncident : " + ex.Message);
                _loggingService.Debug("Operation canceled exception SaveIncident: " + ex.StackTrace);
            }
            finally
            {
                // Always hides the loader and unlocks the commands, including after an early
                // return or a cancellation.
                _activityIndicatorService.ShowLoading(false, null);
                AlreadyHandlingTap = false;

                // errorOccur is set when validation fails, the workflow result is an error or the
                // tap is refused. OperationCanceledException leaves it false.
                if (errorOccur == false)
                {
                    // When the previous page also uses this view model, for example after
                    // CreateNewIncident, its OnNavigatedTo sees GoBack and goes back one more
                    // page.
                    if (canGoBack || _isFromIncidentTypesPage)
                    {
                        var parameters = new NavigationParameters
                        {
                            { "GoBack", true }
                        };
                        await _navigationService.GoBackAsync(parameters);
                    }
                    else
                    {
                        ReloadUI();
                    }

                    // Marks that a sync is needed and asks the network manager to start a
                    // background sync with the current configuration.
                    _applicationProperties.SaveProperty("MustSync", true);
                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
                }
            }
        }

        /// <summary>
        /// Removes every photo with a path, working on a copied array so the collection is not
        /// changed while it is being enumerated. Only placeholders can remain, so the count is
        /// always 0 afterwards and the list is replaced by a fresh one-item placeholder list. For
        /// example, [placeholder, a, b] becomes [new placeholder].
        /// </summary>
        void UpdatePhotoCount()
        {
            var photoArray = new PhotoItem[_photosList.Count];
            _photosList.CopyTo(photoArray, 0);

            photoArray.ToList().ForEach(item =>
            {
                if (!string.IsNullOrEmpty(item.PhotoPath))
                {
                    _photosList.Remove(item);
                }
            });

            PhotoCount = _photosList.Count(a => !string.IsNullOrEmpty(a.PhotoPath));

            if (PhotoCount == 0) _photosList = new ObservableCollection<PhotoItem> { new PhotoItem { PhotoPath = string.Empty } };

        }

        /// <summary>
        /// Refreshes the page after a save by running both navigation handlers with the saved
        /// incident and the Existing condition. Any exception is logged and the page goes back.
        /// </summary>
        async void ReloadUI()
        {
            try
            {
                NavigationParameters parameters = new NavigationParameters();
                Incident saveIncident = _dataService.GetIncidentThroughIncidentId(IncidentId);
                parameters.Add("incident", saveIncident);
                // Existing makes OnNavigatedTo skip both setup branches, so the fields come from
                // OnNavigatingTo, which runs first.
                parameters.Add("incidentCondition", IncidentCondition.Existing);

                if (_navigatedFromTour)
                    parameters.Add("NavigateFromTour", true);

                OnNavigatingTo(parameters);
                OnNavigatedTo(parameters);
            }
            catch (Exception e)
            {
                _loggingService.Warn("Exception occured When ReloadUI. Exception : " + e.Message);
                _loggingService.Debug("Exception occured When ReloadUI. Exception : " + e.StackTrace);
                await _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Builds the incident record first, which also assigns IncidentId for a new incident. It
        /// then asks for a location with the argument 30 and runs the save workflow, passing the
        /// comment, status, photos, employee, form and GPS data.
        /// </summary>
        async Task<OperationResult> RunNonUiSaveIncidentWorkflow()
        {
            var incidentInfo = GetCurrentIncident();

            // Read before any await, so a status change during the location lookup does not affect
            // this save.
            var status = SelectedItem.Id;
            var baseStatus = SelectedItem.StatusConstantId;
            (GPSData gps, OperationDetail opDetailLocation) = await _locationProvider.GetLocationAsync(30).ConfigureAwait(false);

            // A failed location lookup ends the save before the workflow runs, and a new incident
            // stays new for the next save. The caller then shows the error through
            // CheckAndDisplayAlertIfError.
            if (opDetailLocation.IsError)
            {
                if (incidentInfo.isNewSubmit) IncidentId = Guid.Empty;
                return new OperationResult(opDetailLocation);
            }

            // The placeholder goes with the photos, as the workflow expects: it counts it and
            // skips its empty path.
            var photos = _photosList.ToArray();

            return await _featureBaseWorkflow.RunNonUiWorkflow(() =>
                _saveIncidentWorkflow.Execute(incidentInfo.isNewSubmit, incidentInfo.incident,
                    _comment, status, photos.ToArray(),
                    _configurationManager.PunchResponseData.EmployeeId, baseStatus, IncFormItem,
                    gps)
                  , false).ConfigureAwait(false);
        }

        (ServiceDelivery_Incidents incident, bool isNewSubmit) GetCurrentIncident()
        {
            // Builds the record to save from the page fields and the punch data. LastUpdated is
            // UtcNow shifted by the stored DateTimeDiffSecs value, so a value of 12.5 adds 12.5
            // seconds. DutyId and SiteCardId are parsed with int.Parse.
            var isNew = IncidentId == Guid.Empty;
            // new Guid throws on text that is not a Guid. _locationId is set only from Guid values
            // in this class.
            var locationId = string.IsNullOrEmpty(_locationId) ? (Guid?)null : new Guid(_locationId);
            (string LocationName, string Path) = locationId != null ? _locationSearchService.GetLocationNameAndPath(
                _punchResponseData.SiteCardId, (Guid)locationId) : (null, null);

            var tempIncident = new ServiceDelivery_Incidents
            {
                DutyId = int.Parse(_punchResponseData.DutyId),
                EmployeeId = _punchResponseData.EmployeeId,
                IncidentTypeId = _incidentTypeId,
                LastUpdated =
                    DateTime.UtcNow.AddSeconds(
                        (double)_applicationProperties.GetValueForKey("DateTimeDiffSecs")),
                SiteId = int.Parse(_punchResponseData.SiteCardId),
                Title = _subjectLine,
                TourId = _tourId == Guid.Empty ? (Guid?)null : _tourId,
                LocationId = locationId,
                IncidentTypeName = _incidentTypes?.Name,
                IncidentTypeDescription = _incidentTypes?.Description,
                Status = SelectedItem.Name,
                LocationName = LocationName,
                LocationPath = Path

            };

            // IncidentId is taken from the new object before the save runs. Unless the location
            // lookup of this first save fails, any later save on this page treats the incident as
            // existing and reuses this Id.
            if (isNew)
                IncidentId = tempIncident.Id;
            else
                tempIncident.Id = IncidentId;

            return (tempIncident, isNew);
        }

        private bool _photoCaptureEnabled;
        public bool PhotoCaptureEnabled
        {
            get => _photoCaptureEnabled;
            set => SetProperty(ref _photoCaptureEnabled, value);
        }

        private bool _videoCaptureEnabled;
        public bool VideoCaptureEnabled
        {
            get => _videoCaptureEnabled;
            set => SetProperty(ref _videoCaptureEnabled, value);
        }

        private bool _createNewButtonVisibility;
        public bool CreateNewButtonVisibility
        {
            get => _createNewButtonVisibility;
            set => SetProperty(ref _createNewButtonVisibility, value);
        }

        /// <summary>
        /// Shown only for the enum's default condition, which is the case handled by
        /// SetupExistingConditionUI.
        /// </summary>
        public void SetCreateNewButtonVisibility()
        {
            CreateNewButtonVisibility = Condition == default(IncidentCondition) ? true : false;
        }

        /// <summary>
        /// Default and Existing conditions show Update and count as an existing report. Every other
        /// condition shows Save.
        /// </summary>
        private void EnableTitleEditing()
        {
            if (Condition == default(IncidentCondition) || Condition == IncidentCondition.Existing)
            {
                IsNewReport = false;
                SubmitButtonText = _translator.GetValue("Update");
            }
            else
            {
                IsNewReport = true;
                SubmitButtonText = _translator.GetValue("Save");
            }
        }

        private IncidentCondition _condition;
        public IncidentCondition Condition
        {
            get => _condition;
            set => SetProperty(ref _condition, value);
        }

        private DelegateCommand _createNewIncidentCommand;
        public DelegateCommand CreateNewIncidentCommand => _createNewIncidentCommand ?? (_createNewIncidentCommand = new DelegateCommand(CreateNewIncident, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        /// <summary>
        /// Pushes another instance of this page with the same incident type and the New condition.
        /// The commands stay locked until that navigation completes.
        /// </summary>
        async void CreateNewIncident()
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace("Start: Creating New incdient");
            var parameters = new NavigationParameters
            {
                {"IncidentTypesId", IncidentTypeId},
                {"incidentCondition", IncidentCondition.New}
            };
            await _navigationService.NavigateAsync("IncidentReportPage", parameters);
            _loggingService.Trace("End: Creating New incdient");
            AlreadyHandlingTap = false;
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToHistoryCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToHistoryCommand => _navigateToHistoryCommand ?? (_navigateToHistoryCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToHistoryPage, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        /// <summary>
        /// Combines the incident's own log list with its form logs and opens the history page. The
        /// returned log list must accept Add for the merge to work.
        /// </summary>
        async void NavigateToHistoryPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;
            var logs = _dataService.GetIncidentLogs(IncidentId);
            IList<IncidentLog> formLogs = _dataService.GetFormlogsFromIncident(IncidentId);

            if (formLogs.Any())
            {
                formLogs.ToList().ForEach(log => logs.Add(log));
            }

            var parameters = new NavigationParameters
            {
                {"IncidentLogs", logs}
            };
            await _navigationService.NavigateAsync("IncidentHistoryPage", parameters);
            AlreadyHandlingTap = false;
        }

        private DelegateCommand _navigateToFormCommand;
        public DelegateCommand NavigateToFormCommand => _navigateToFormCommand ?? (_navigateToFormCommand = new DelegateCommand(CheckFormForNavigation, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private DelegateCommand _navigateToLocationSelectionCommand;
        /// <summary>
        /// CanExecute is re-queried when AlreadyHandlingTap or LocationArrowVisibility changes.
        /// </summary>
        public DelegateCommand NavigateToLocationSelectionCommand => _navigateToLocationSelectionCommand ?? (_navigateToLocationSelectionCommand = new DelegateCommand(CheckLocationForNavigation, () => !AlreadyHandlingTap && LocationArrowVisibility).ObservesProperty(() => AlreadyHandlingTap).ObservesProperty(() => LocationArrowVisibility));

        /// <summary>
        /// Handles a form tap only when the last save or form tap was more than 2 seconds ago;
        /// otherwise it returns silently. _lastTapped is shared with SaveIncident, so a save also
        /// blocks form taps for 2 seconds, and a form tap blocks an unchanged-status save for 5
        /// seconds.
        /// </summary>
        async void CheckFormForNavigation()
        {
            try
            {
                if (_lastTapped < DateTime.UtcNow.AddSeconds(_tappingNavigateTimeoutSeconds))
                {
                    AlreadyHandlingTap = true;
                    // Reloads the form when it is not in LoadOk state or has no questions. It
                    // opens the form page only if that reload succeeds.
                    if (IncFormItem.LoadState != FormRetriever.FormLoadState.LoadOk ||
                        IncFormItem.QuestionItems is null ||
                        IncFormItem.QuestionItems?.Count() <= 0)
                    {
                        await _loadFormWorkflow.LoadForm(IncFormItem, true);
                    }

                    if (IncFormItem.LoadState == FormRetriever.FormLoadState.LoadOk)
                        NavigateToFormsPage();

                    _lastTapped = DateTime.UtcNow;
                }

            }
            catch (OperationCanceledException ex)
            {
                _loggingService?.Warn("CheckFormForNavigation=>: " + ex.Message);
                _loggingService?.Debug("CheckFormForNavigation=>: " + ex.StackTrace);
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"));
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Opens LocationSelectionPage with the site's locations, but only for a new incident. The
        /// choice comes back through the LocationFromLocationSelectionPage parameter in
        /// OnNavigatedTo.
        /// </summary>
        async void CheckLocationForNavigation()
        {
            try
            {
                if (Condition == IncidentCondition.New)
                {
                    var parameters2 = new NavigationParameters
                    {
                        {"incidentSiteLocations", _siteLocations},
                    };
                    await _navigationService.NavigateAsync("LocationSelectionPage", parameters2);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService?.Warn("CheckLocationForNavigation=>: " + ex.Message);
                _loggingService?.Debug("CheckLocationForNavigation=>: " + ex.StackTrace);
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"));
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Stamps the current IncidentId on the form item so the form page saves against this
        /// incident. Callers do not wait for this method, because it is async void.
        /// </summary>
        private async void NavigateToFormsPage()
        {
            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters();
            if (IncFormItem != null)
            {
                IncFormItem.IncidentId = IncidentId;
                parameters.Add("NavigateFromTour", _navigatedFromTour);
                parameters.Add("FormItem", IncFormItem);
                await _navigationService.NavigateAsync("FormPage", parameters);
            }

            AlreadyHandlingTap = false;
        }

        private bool _formsVisibility;
        public bool FormsVisibility
        {
            get => _formsVisibility;
            set => SetProperty(ref _formsVisibility, value);
        }

        private bool _logsButtonVisibility;
        public bool LogsButtonVisibility
        {
            get => _logsButtonVisibility;
            set => SetProperty(ref _logsButtonVisibility, value);
        }

        private void HandleNfcTag(object sender, NfcTag nfcTag)
        {
            HandleNewTag(sender, nfcTag.scannedCode);
        }

        /// <summary>
        /// Matches a scanned code against the site's locations. The tag type is 1 when the sender
        /// is the NFC scanner and 2 otherwise, so a QR scan passes null as the sender. For example,
        /// code X matches a location with TagCode X and TagTypeId 2 only from a QR scan. An empty
        /// list, an empty code or no match shows the invalid-code alert.
        /// </summary>
        private void HandleNewTag(object sender, string scannedCode)
        {
            bool shouldDisplayAlert = false;
            if (_siteLocations.Any() && !string.IsNullOrEmpty(scannedCode))
            {
                int tagType = (sender is INfcScannerService) ? 1 : 2;

                var location = _siteLocations.Where(a => a.TagCode == scannedCode && a.TagTypeId == tagType).FirstOrDefault();

                if (location != null)
                {
                    _locationId = location.Id.ToString();
                    LocationTitle = location.Name;
                }
                else
                    shouldDisplayAlert = true;
            }
            else
                shouldDisplayAlert = true;

            if (shouldDisplayAlert) _alertService.DisplayInvalidScannedCode();
        }

        private bool _qrButtonVisibility;
        public bool QrButtonVisibility
        {
            get => _qrButtonVisibility;
            set => SetProperty(ref _qrButtonVisibility, value);
        }

        private bool _nfcButtonVisibility;
        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set => SetProperty(ref _nfcButtonVisibility, value);
        }

        private DelegateCommand _scanQrCommand;
        public DelegateCommand ScanQrCommand => _scanQrCommand ?? (_scanQrCommand = new DelegateCommand(ScanQr, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        /// <summary>
        /// Checks camera permission, runs the scanner, and then waits for the code to arrive as a
        /// "tagCode" message. Without permission it only shows an alert.
        /// </summary>
        async void ScanQr()
        {
            try
            {
                AlreadyHandlingTap = true;
                bool isPermissionGranted = await _mediaService.GetCameraPermission();

                if (isPermissionGranted)
                {
                    await _scannerService.Scan();
                    FindLocationViaQrCode();
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"));
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// The handler removes itself on the first message, so each scan selects at most one
        /// location.
        /// </summary>
        void FindLocationViaQrCode()
        {
            _messagingCenter.Subscribe<string>(this, "tagCode", async (qRtagCode) =>
            {
                _messagingCenter.Unsubscribe<string>(this, "tagCode");

                HandleNewTag(null, qRtagCode);
            });
        }

        private DelegateCommand _scanNfcCommand;
        public DelegateCommand ScanNfcCommand => _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(scanNfc, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        /// <summary>
        /// Starts a scan only on iOS and records that the NFC scanner is in use. Results arrive
        /// through the NewTag event that SetupLocationControl subscribes to. A device without NFC
        /// shows a toast.
        /// </summary>
        void scanNfc()
        {
            try
            {
                if (_device.RuntimePlatform == _device.iOS)
                {
                    _applicationProperties.SaveProperty("UsingNFCScanner", true);
                    _nfcScannerService.ScaniOS();
                }
            }
            catch (OperationCanceledException)
            {
                _loggingService.Trace("NFC scanner operation has been cancelled");
            }
            catch (InvalidOperationException ex)
            {
                _loggingService.Trace("ScanNfc device do not have NFC functionality" + ex.Message);
                _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }
    }
}
