/*
 * Lets the user record one tour location as visited or not visited, then saves it through the save
 * workflow. The record can carry a tag scan or a failure reason, plus comments, photos, notes and
 * an optional form. Prism navigation callbacks carry the state. OnNavigatingTo takes the
 * TourLocation and decides the visited state. OnNavigatedTo merges the notes, comment and photos
 * that child pages hand back, recomputes button visibility and loads the form summary. The NFC tag
 * subscription is added in OnNavigatedTo and removed in OnNavigatedFrom. A null
 * TourLocation.Visited keeps the page editable, while any stored value puts it into read-only
 * mode.
 */
using Plugin.Multilingual;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Data;
using static BrivaVan.Data.DataService;
using BrivaVan.Features;
using BrivaVan.Features.Form;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Wrapper;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatingTo before the page is shown and OnNavigatedTo after it appears, so
    /// the location is known before the buttons and forms are set up.
    /// </summary>
    public class TourLocationPageViewModel : BindableBase, INavigationAware
    {
        private readonly IScannerService _scannerService;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ISaveTourLocationWorkFlow _saveTourLocationWorkFlow;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly INavigationService _navigationService;
        private readonly ITranslator _translator;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly ILocationProvider _locationProvider;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IFormRetriever _formRetriever;
        private readonly ILoadFormWorkflow _loadFormWorkflow;
        private readonly IMediaService _mediaService;

        /// <summary>
        /// Filled only from the NOTE_ONE entry of the "noteInfo" dictionary returned by NotesPage,
        /// and passed back to NotesPage as NOTE_ONE.
        /// </summary>
        private string TourNotes { get; set; } = string.Empty;

        /// <summary>
        /// Assigned only in OnNavigatingTo from the "TourLocation" parameter, which the first
        /// navigation must supply, because setVisited and PersistedStateIsNotVisited read it
        /// without a null check.
        /// </summary>
        private TourLocation _tourLocation;
        private bool _isVisited;
        private string _comments;
        /// <summary>
        /// True only after a scanned code matched the location's tag code; it is handed to the save
        /// workflow with the rest of the log.
        /// </summary>
        private bool _tagScanned;
        private ObservableCollection<PhotoItem> _photosList;
        /// <summary>
        /// False until OnNavigatedTo has set up the buttons, and cleared again at the start of each
        /// OnNavigatedTo. A failure reason restored during navigation therefore does not push
        /// CommentsPage.
        /// </summary>
        private bool _canNavigate;
        /// <summary>
        /// Read from the incoming "UpdateTourPageUI" parameter and passed back under the same key
        /// in OnNavigatedFrom, so the flag is relayed to the previous page.
        /// </summary>
        private bool _navigateFromCreateIncidentPage;
        /// <summary>
        /// Guards the save, form and incident commands through ObservesProperty, so a second tap is
        /// refused while the first one is still navigating or saving.
        /// </summary>
        private bool _alreadyHandlingTap;
        private int _photoCount;
        private string _title;
        private bool _showForcedNotes;
        private bool _notesButtonVisibility = true;
        /// <summary>
        /// Starts with the same colour that UpdateGpsIconColour uses for a location that is not
        /// visited.
        /// </summary>
        private string _gpsIconColor = "#FF4500";
        private DelegateCommand _saveButtonTappedCommand;
        private IList<TourLocationFailureReasons> _failureReasons;
        private TourLocationFailureReasons _selectedFailureReason;
        private DelegateCommand<ItemTappedEventArgs> _navigateToCommentsPageCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToPhotosCollectionCommand;
        private bool _commentsVisibility;
        private bool _failureReasonEnabled;
        private bool _failureReasonVisibility;
        private bool _failureReasonGliphVisibility;
        private bool _nfcButtonVisibility;
        private bool _saveButtonVisibility;
        private bool _qrButtonVisibility;
        private DelegateCommand _scanNfcCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToNotesCommand;
        private DelegateCommand<ItemTappedEventArgs> _scanQrCommand;
        private DelegateCommand _createIncidentCommand;
        /// <summary>
        /// The first form returned for this tour location, or null when there is none or the
        /// location disables form questions; NavigateToForm opens it.
        /// </summary>
        private FormItem _locationFormItem;
        private bool _formsArrowVisibility;
        private string _formTitle;
        private bool _formsIsEnabled;
        private bool _formsVisibility;
        private DelegateCommand _navigateToFormCommand;
        /// <summary>
        /// Holds the answered, unanswered and mandatory counts; a MandatoryCount above zero blocks
        /// saving in ValidationPassed.
        /// </summary>
        public FormSummaryItem FormSummary { get; set; } = new FormSummaryItem();
        private string LanguageCode { get; set; }
        /// <summary>
        /// Default glyph matches the not-completed case chosen in SetupForms.
        /// </summary>
        private string _formArrowText = "icon-arrow-right3";
        /// <summary>
        /// Unity builds the view model with this constructor. It resolves IDataService and
        /// INfcScannerService from the Xamarin.Forms DependencyService, creates a new device
        /// wrapper, and then delegates to the full constructor.
        /// </summary>
        [InjectionConstructor]
        public TourLocationPageViewModel(IApplicationProperties applicationProperties,
                    ILocationProvider locationProvider,
                    IFeatureBaseWorkflow featureBaseWorkflow,
                    ISaveTourLocationWorkFlow saveTourLocationWorkFlow,
                    IAlertService alertService,
                    INetworkManager networkManager,
                    IActivityIndicatorService activityIndicatorService,
                    INavigationService navigationService,
                    ITranslator translator,
                    ILoggingService loggingService,
                    IScannerService scannerService,
                    IFormRetriever formRetriever,
                    IConfigurationManager configurationManager,
                    ILoadFormWorkflow loadFormWorkflow,
                    IMediaService mediaService) : this(applicationProperties, locationProvider, featureBaseWorkflow, saveTourLocationWorkFlow, alertService, networkManager, activityIndicatorService, navigationService, translator, loggingService, scannerService, DependencyService.Get<IDataService>(), DependencyService.Get<INfcScannerService>(), new XamarinFormsDeviceWrapper(), formRetriever, configurationManager, loadFormWorkflow, mediaService)
        {
        }

        /// <summary>
        /// Accepts every dependency directly, so the device wrapper, data service and NFC service
        /// can be supplied from outside instead of the DependencyService.
        /// </summary>
        public TourLocationPageViewModel(IApplicationProperties applicationProperties, 
                                        ILocationProvider locationProvider,
                                        IFeatureBaseWorkflow featureBaseWorkflow,
                                        ISaveTourLocationWorkFlow saveTourLocationWorkFlow,
                                        IAlertService alertService,
                                        INetworkManager networkManager,
                                        IActivityIndicatorService activityIndicatorService,
                                        INavigationService navigationService,
                                        ITranslator translator,
                                        ILoggingService loggingService,
                                        IScannerService scannerService,
                                        IDataService dataService,
                                        INfcScannerService nfcScannerService,
                                        IXamarinFormsDeviceWrapper device,
                                        IFormRetriever formRetriever,
                                        IConfigurationManager configurationManager,
                                        ILoadFormWorkflow loadFormWorkflow,
                                        IMediaService mediaService)
        {
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _loadFormWorkflow = loadFormWorkflow;
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _alertService = alertService;            
            _device = device;
            _activityIndicatorService = activityIndicatorService;
            _navigationService = navigationService;
            _translator = translator;
            _dataService = dataService;
            _loggingService = loggingService;
            _scannerService = scannerService;
            // Failure reasons are loaded once here; OnNavigatingTo later looks up a stored reason
            // by id in this list.
            FailureReasons = _dataService.GetListOfFailureReasons();
            _nfcScannerService = nfcScannerService;
            // The starting entry has an empty PhotoPath, so PhotoCount, which counts only
            // non-empty paths, would not include it.
            _photosList = new ObservableCollection<PhotoItem> { new PhotoItem {PhotoPath = string.Empty} };
            _locationProvider = locationProvider;
            _formRetriever = formRetriever;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Private, but SetProperty still raises PropertyChanged, which the commands observe to
        /// re-evaluate CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        public int PhotoCount
        {
            get => _photoCount;
            set
            {
                SetProperty(ref _photoCount, value);
            }
        }

        private async void OnCommentRequested(object sender, EventArgs e)
        {
            await _navigationService.NavigateAsync("CommentsPage");
        }

        /// <summary>
        /// Passes the event's sender through so that HandleNewTag can tell an NFC source from a QR
        /// source.
        /// </summary>
        private void HandleNFCTag(object sender, NfcTag nfcTag)
        {
            HandleNewTag(sender, nfcTag.scannedCode);
        }

        /// <summary>
        /// Tag type 1 accepts a code only when the sender is the NFC service; a code from any other
        /// source shows the invalid tag type alert and leaves the state unchanged.
        /// </summary>
        private void HandleNewTag(object sender, string scannedCode)
        {
            if (_tourLocation.TagTypeId == 1 && !(sender is INfcScannerService))
            {
                _alertService.DisplayInvalidTagType();
                return;
            }
            HandleQRCodeOrTag(scannedCode);
        }

        /// <summary>
        /// True only while the location is unsaved, has a tag type and has a non-blank tag code.
        /// For example, TagCode " A1 " gives true, while TagCode "  " gives false, so setVisited
        /// then marks the location visited without a scan.
        /// </summary>
        private bool RequiresTagScan()
        {
            if (PersistedStateIsNotVisited() && _tourLocation?.TagTypeId != null)
            {
                return !string.IsNullOrEmpty(_tourLocation?.TagCode?.Trim());
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no scan is required or the code is empty, leaving IsVisited as it was.
        /// Otherwise the raw scanned code is compared, case-sensitively, with the trimmed tag code.
        /// With TagCode " A1 ", "A1" matches, but "a1" and "A1 " do not.
        /// </summary>
        private void HandleQRCodeOrTag(string scannedCode)
        {
            try
            {
                if (RequiresTagScan() && !string.IsNullOrEmpty(scannedCode))
                {
                    _tagScanned = !string.IsNullOrWhiteSpace(scannedCode) && scannedCode.Equals(_tourLocation?.TagCode?.Trim());

                    // Setting IsVisited also runs FailureReasonUiUpdates, so the failure reason
                    // picker follows the scan result.
                    IsVisited = _tagScanned;

                    if (!IsVisited)
                    {
                        _alertService.DisplayInvalidScannedCode();
                    }
                    else
                    {
                        // Only a match changes the icon here; on a mismatch the alert is shown and
                        // the colour stays as it was.
                        UpdateGpsIconColour(_tagScanned);
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.Debug($"exception thrown when scanning NFC tag. {ex.Message}");
                // Any exception during the comparison leaves the location marked not visited, with
                // the not-visited colour.
                IsVisited = false;
                GpsIconColor = "#FF4500";
            }
        }

        public bool NotesButtonVisibility
        {
            get { return _notesButtonVisibility; }
            set { SetProperty(ref _notesButtonVisibility, value); }
        }

        /// <summary>
        /// The setter runs FailureReasonUiUpdates on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsVisited
        {
            get { return _isVisited; }
            set { SetProperty(ref _isVisited, value); FailureReasonUiUpdates(); }
        }

        public string GpsIconColor
        {
            get { return _gpsIconColor; }
            set { SetProperty(ref _gpsIconColor, value); }
        }

        public string Title
        {
            get => _title;
            set
            {
                SetProperty(ref _title, value);
            }
        }

        /// <summary>
        /// Blocks taps and shows the loading indicator until the next OnNavigatedTo clears both. It
        /// unsubscribes from NFC tags so that scans made while another page is on top are not
        /// applied here.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            AlreadyHandlingTap = true;           
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
            _nfcScannerService.NewTag -= HandleNFCTag;
            parameters.Add("UpdateTourPageUI", _navigateFromCreateIncidentPage);
        }

        /// <summary>
        /// When a TourLocation arrives, the title becomes "path &gt; name" (for example "Block B
        /// &gt; Gate 2"), or just the name when the path is empty. The stored comments are copied,
        /// and a stored failure reason is restored by id. setVisited runs on every call, including
        /// calls that return without a TourLocation.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("TourLocation"))
            {
                _tourLocation = (TourLocation)parameters["TourLocation"];
                Title = string.IsNullOrEmpty(_tourLocation.LocationPath) ? _tourLocation.Name : $"{_tourLocation.LocationPath} > {_tourLocation.Name}";
                _comments = _tourLocation.Comments;

                if (_tourLocation.Visited != null && (bool)_tourLocation.Visited == false)
                {
                   // First throws when no failure reason has the stored id. Because _canNavigate
                   // is still false on first arrival, the setter does not open CommentsPage here.
                   SelectedFailureReason = FailureReasons.First(f => f.Id == _tourLocation.FailureReasonId);
                }

                // Makes OnNavigatedTo show the location notes popup when the location has
                // ForceNotes set.
                _showForcedNotes = true;
            }

            setVisited(parameters);
        }

        /// <summary>
        /// Merges the values that child pages send back (notes, comment, photos and the incident
        /// flag), then rebuilds the buttons and reloads the forms. The loading indicator stays up
        /// until the form setup finishes.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            
            _activityIndicatorService.ShowLoading(true);
            
            _nfcScannerService.NewTag += HandleNFCTag;
            _canNavigate = false;

            if (parameters.ContainsKey("noteInfo"))
            {
                // When the dictionary has no NOTE_ONE entry, TryGetValue yields null and TourNotes
                // is cleared.
                var dictNotes = parameters.GetValue<Dictionary<NotesPageViewModel.NoteSection, string>>("noteInfo");

                string note;
                dictNotes.TryGetValue(NotesPageViewModel.NoteSection.NOTE_ONE, out note);
                TourNotes = note;
            }

            if (parameters.ContainsKey("comment"))
            {
                _comments = (string)parameters["comment"];
            }

            if (parameters.ContainsKey("photos"))
            {
                // Replaces the list with the collection returned by the photos page; the count
                // skips entries whose PhotoPath is empty.
                _photosList = (ObservableCollection<PhotoItem>)parameters["photos"];
                PhotoCount = _photosList.Count(a => !string.IsNullOrEmpty(a.PhotoPath));
            }
            
            if (parameters.ContainsKey("UpdateTourPageUI"))
            {
                _navigateFromCreateIncidentPage = parameters.GetValue<bool>("UpdateTourPageUI");
            }

            // Buttons are set up before _canNavigate is re-enabled, so a failure reason chosen
            // from now on can open CommentsPage.
            SetupButtons();
            _canNavigate = true;

            if (_showForcedNotes && _tourLocation?.ForceNotes != null && _tourLocation.ForceNotes.Value)
            {
                ShowLocationNotesPopup(_tourLocation);
            }
            await SetupForms();
            _activityIndicatorService.ShowLoading(false);           
        }

        /// <summary>
        /// Queries the forms linked to this tour location for the punched-in employee and duty,
        /// then derives the form row's visibility, enabled state and arrow glyph. Only
        /// OperationCanceledException is caught, logged as a warning, with the stack trace at debug
        /// level.
        /// </summary>
        private async Task SetupForms()
        {
            try
            {
                var tourFormItems = _dataService.GetForms(_configurationManager.PunchResponseData.EmployeeId,
                    int.Parse(_configurationManager.PunchResponseData.DutyId),
                    FormTypeQuery.ByTourLocationId,
                    incidentTypeId: 0,
                    incId: null,
                    tourDefinitionId: _tourLocation.TourDefinitionId,
                    tourId: _tourLocation.TourId,
                    tourDefinitionLocationId: _tourLocation.TourDefinitionLocationId);

                // Only the first returned form is used, and none at all when the location disables
                // form questions.
                _locationFormItem = tourFormItems.Count > 0 && !_tourLocation.DisableFormQuestions
                    ? tourFormItems[0]
                    : null;

                if (_locationFormItem != null)
                {
                    _locationFormItem.TourId = _tourLocation.TourId;
                    _locationFormItem.TourDefinitionLocationId = _tourLocation.TourDefinitionLocationId;
                }

                await SetupFormControl(_locationFormItem);

                // When _locationFormItem is null, the lifted comparison null > 0 is false, so the
                // form row is hidden.
                FormsVisibility = _locationFormItem?.QuestionItems?.Count() > 0 && tourFormItems.Count > 0;
                // The form can be opened only while it is not completed, it has questions, and the
                // location has no stored visited value. A completed form or a saved location
                // leaves the row visible but disabled.
                FormsIsEnabled = tourFormItems.Count > 0 &&
                                 tourFormItems[0]?.Status < FormState.Completed &&
                                 FormsVisibility &&
                                 !_tourLocation.Visited.HasValue;
                FormsArrowVisibility = tourFormItems.Count > 0;
                // A checkmark when the location is already saved or the first form is completed;
                // otherwise the right-arrow glyph.
                FormArrowText = _tourLocation.Visited.HasValue || (tourFormItems.Count > 0 && tourFormItems[0]?.Status == FormState.Completed) ? "icon-checkmark" : "icon-arrow-right3";
            }
            catch (OperationCanceledException operationCanceledException)
            {
                _loggingService.Warn($"SetupForms=>: {operationCanceledException.Message}");
                _loggingService.Debug($"SetupForms=>: {operationCanceledException.StackTrace}");
            }
        }

        /// <summary>
        /// Returns at once for a null form. Otherwise it loads the form and, on LoadOk, sets the
        /// title and question counts. A cancellation is logged and rethrown, so SetupForms logs it
        /// again and skips the visibility updates.
        /// </summary>
        private async Task SetupFormControl(FormItem tourFormItem)
        {
            if (tourFormItem == null)
            {
                return;
            }

            try
            {
                // The catch lets form loading go on when the multilingual plugin throws
                // NotImplementedException on the current platform.
                LanguageCode = CrossMultilingual.Current?.CurrentCultureInfo?.TwoLetterISOLanguageName;
            }
            catch(NotImplementedException ex)
            {
                _loggingService?.Error($"CrossMultilingual Not Implemented : {ex.Message}");
            }

            try
            {
                var loadResult = await _loadFormWorkflow.LoadForm(tourFormItem, true);
                if (loadResult == FormRetriever.FormLoadState.LoadOk)
                {
                    FormTitle = tourFormItem?.Title;                   
                    InitialiseFormSummary(tourFormItem?.QuestionItems);
                }
            }
            catch (OperationCanceledException operationCanceledException)
            {
                if (_loggingService != null)
                {
                    _loggingService.Warn($"SetupFormControl=>: { operationCanceledException.Message}");
                    _loggingService.Debug($"SetupFormControl=>: { operationCanceledException.StackTrace}");
                }
                throw;
            }
        }

        /// <summary>
        /// Counts questions by status. Unanswered mandatory questions marked NotApplicable are not
        /// counted. While the location is unsaved, the icon turns to the visited colour only when
        /// it is visited and has no mandatory gaps; for example, visited with one mandatory gap
        /// keeps the not-visited colour.
        /// </summary>
        private void InitialiseFormSummary(IEnumerable<QuestionItem> questionItems)
        {
            if (questionItems != null)
            {
                FormSummary.AnsweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.Answered);
                FormSummary.UnansweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredNonMandatory);
                FormSummary.MandatoryCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredMandatory && qi.NotApplicable == false);
                if (PersistedStateIsNotVisited())
                {
                    UpdateGpsIconColour(FormSummary.MandatoryCount < 1 && IsVisited);
                }
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name; only the parameter's
        /// TourDefinitionLocationNotes are shown, and nothing is shown when they are empty.
        /// </summary>
        public async void ShowLocationNotesPopup(TourLocation _tourLocation)
        {
            if (!string.IsNullOrEmpty(_tourLocation?.TourDefinitionLocationNotes))
            {
                await _alertService.DisplayAlertWithTitle(_tourLocation.TourDefinitionLocationNotes, _translator.GetValue("Notes"));
            }
        }

        /// <summary>
        /// The cases are checked in order. A stored visited value wins. Otherwise a non-blank
        /// "ScannedCode" parameter is checked against the tag. Otherwise the location counts as
        /// visited when no scan is needed or it is already visited. Only the remaining case sets it
        /// to not visited.
        /// </summary>
        private void setVisited(INavigationParameters parameters)
        {
            if (_tourLocation.Visited != null)
            {
                IsVisited = (bool)_tourLocation.Visited;
                UpdateGpsIconColour(IsVisited);
            }
            else if (parameters.ContainsKey("ScannedCode") && !string.IsNullOrWhiteSpace((string)parameters.GetValue<string>("ScannedCode")))
            {
                HandleQRCodeOrTag((string)parameters.GetValue<string>("ScannedCode"));
            }
            else if (!RequiresTagScan() || IsVisited)
            {
                IsVisited = true;
                UpdateGpsIconColour(true);
            }
            else
            {
                IsVisited = false;
            }
        }

        /// <summary>
        /// Whitespace-only notes count as unavailable in this check and in the two below.
        /// </summary>
        private bool TourNotesAvailable()
        {
            return !string.IsNullOrEmpty(TourNotes) && TourNotes.Trim().Length > 0;
        }

        private bool LocationNotesAvailable()
        {
            return _tourLocation?.Notes == null ? false : _tourLocation.Notes.Trim().Length > 0;
        }

        private bool TourDefinitionLocationsAvailable()
        {
            return _tourLocation?.TourDefinitionLocationNotes == null ? false : _tourLocation.TourDefinitionLocationNotes.Trim().Length > 0;
        }

        /// <summary>
        /// Null means nothing has been saved yet and the page is editable; true or false means the
        /// log exists and the page is read-only.
        /// </summary>
        private bool PersistedStateIsNotVisited()
        {
            return _tourLocation.Visited == null;
        }

        /// <summary>
        /// The NFC button needs tag type 1, iOS and an available NFC service, while the QR button
        /// needs tag type 2. Both also require edit mode and a required scan. Comments stay visible
        /// in edit mode, and in read-only mode only when saved comments are non-blank.
        /// </summary>
        private void SetupButtons()
        {
            var isEditMode = PersistedStateIsNotVisited();

            NotesButtonVisibility = TourNotesAvailable() || LocationNotesAvailable();
            NfcButtonVisibility = _tourLocation?.TagTypeId == 1 && _device.RuntimePlatform == _device.iOS && isEditMode && RequiresTagScan() && _nfcScannerService.IsAvailable;
            QrButtonVisibility = _tourLocation?.TagTypeId == 2 && isEditMode && RequiresTagScan();
            SaveButtonVisibility = isEditMode;
            if (isEditMode)
            {
                CommentsVisibility = true;
            }
            else
            {
                CommentsVisibility = _tourLocation?.Comments?.Trim().Length > 0;
            }
        }

        /// <summary>
        /// Runs on every IsVisited change. The failure reason picker is shown only when the
        /// location is not visited, and can be changed only while it is also unsaved.
        /// </summary>
        private void FailureReasonUiUpdates()
        {
            var isEditMode = PersistedStateIsNotVisited();

            if (IsVisited)
            {
                // Clears any chosen reason once the location counts as visited, so a reason from
                // an earlier state is not saved with it.
                SelectedFailureReason = null;
            }

            FailureReasonEnabled = !IsVisited && isEditMode;
            FailureReasonGliphVisibility = FailureReasonEnabled && isEditMode;
            FailureReasonVisibility = !IsVisited;

        }

        private void UpdateGpsIconColour(bool visited)
        {
            GpsIconColor = visited ? "#22B80E" : "#FF4500";
        }

        /// <summary>
        /// CanExecute is false while AlreadyHandlingTap is set, so repeated taps cannot start a
        /// second save.
        /// </summary>
        public DelegateCommand SaveButtonTappedCommand => _saveButtonTappedCommand ?? (_saveButtonTappedCommand = new DelegateCommand(SaveLocationLog, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// The checks run in order. A not-visited location needs a failure reason, and the comment
        /// that reason may require. Unanswered mandatory form questions open the form and show a
        /// prompt; each failed check returns false after its message.
        /// </summary>
        private bool ValidationPassed()
        {
            if (!IsVisited && SelectedFailureReason == null)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequired"), null);
                return false;
            }
            if (!IsVisited && SelectedFailureReason != null && SelectedFailureReason.Comments &&
                string.IsNullOrEmpty(_comments))
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequiresComment"), null);
                return false;
            }
            if (FormSummary.MandatoryCount > 0)
            {
                NavigateToForm();
                _alertService.DisplayNotification(_translator.GetValue("MandatoryPrompt"));
                return false;
            }
            return true;

        }

        /// <summary>
        /// Blocks taps and shows loading, validates, fetches GPS and then runs the save workflow.
        /// On success it goes back with "UpdateTourPageUI" set to true and the GPS data.
        /// </summary>
        private async void SaveLocationLog()
        {
            try
            {
               AlreadyHandlingTap = true;               

                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));


                if (ValidationPassed())
                {
                   
                    // A GPS error shows alert code 675 and stops the save; the finally block still
                    // re-enables taps and hides loading.
                    var gpsInfo = await _locationProvider.GetLocationAsync(30);
                    if (gpsInfo.operationDetail.IsError)
                    {
                        await _alertService.DisplayAlertForCode(675);
                        return;
                    }

                    var result = await _saveTourLocationWorkFlow.LocationLogSaveWorkFlow(gpsInfo.gpsData, _tourLocation, IsVisited, _comments, _tagScanned, SelectedFailureReason, _photosList);

                    // Errors from the save workflow are shown here, and the page then stays open
                    // because the navigation below is skipped.
                    await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail);

                    if (!result.OperationDetail.IsError)
                    {
                        var navParameters = new NavigationParameters { { "UpdateTourPageUI", true }, { "GpsData", gpsInfo.gpsData } };
                        await _navigationService.GoBackAsync(navParameters);
                    }
                }
                
           } 
            catch (OperationCanceledException operationCanceledException)
            {
                _loggingService.Warn($"SaveLocationLog=>: {operationCanceledException.Message}");
                _loggingService.Debug($"SaveLocationLog=>: {operationCanceledException.StackTrace}");
            }
            finally
            {
                // Runs on every exit path, including validation failure and cancellation, so the
                // Save button becomes usable again.
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        public IList<TourLocationFailureReasons> FailureReasons
        {
            get { return _failureReasons; }
            set { SetProperty(ref _failureReasons, value); }
        }

        /// <summary>
        /// When the chosen reason requires comments and navigation is allowed, CommentsPage opens
        /// at once. Its result returns through the "comment" parameter in OnNavigatedTo.
        /// </summary>
        public TourLocationFailureReasons SelectedFailureReason
        {
            get { return _selectedFailureReason; }
            set
            {
                SetProperty(ref _selectedFailureReason, value);

                if (_selectedFailureReason != null && _selectedFailureReason.Comments)
                {
                    if (_canNavigate)
                    {
                        NavigateToCommentsPageAsync(null);
                    }
                }           
            }
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToCommentsPageCommand
        {
            get
            {
                return _navigateToCommentsPageCommand
                       ?? (_navigateToCommentsPageCommand =
                              new DelegateCommand<ItemTappedEventArgs>(NavigateToCommentsPageAsync));
            }
        }

        /// <summary>
        /// CommentsPage is read-only when the location already has a stored visited value; the
        /// current comment is sent so it can be edited and returned.
        /// </summary>
        private async void NavigateToCommentsPageAsync(ItemTappedEventArgs obj)
        {
            var navParameters = new NavigationParameters { { "ReadOnly", _tourLocation.Visited != null }, { "comment", _comments } };
            await _navigationService.NavigateAsync("CommentsPage", navParameters);
        }
        public DelegateCommand<ItemTappedEventArgs> NavigateToPhotosCollectionCommand
        {
            get
            {
                return _navigateToPhotosCollectionCommand
                       ?? (_navigateToPhotosCollectionCommand =
                              new DelegateCommand<ItemTappedEventArgs>(NavigateToPhotosCllectionPageAsync));
            }
        }

        /// <summary>
        /// Passes the current photo collection and a title cleaned by RemoveSpecialChars; the page
        /// returns photos under the "photos" key, which OnNavigatedTo reads.
        /// </summary>
        private async void NavigateToPhotosCllectionPageAsync(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Navigate to tour location photos collection page.");
            var titleWithoutSpaces = Title.RemoveSpecialChars();
            var navParameters = new NavigationParameters { { "photos", _photosList }, { "TitleWithoutSpaces", titleWithoutSpaces }, { "SERVICE_TYPE", ServiceType.Tour } };
            await _navigationService.NavigateAsync("PhotosCollectionPage", navParameters);
        }

        public bool CommentsVisibility
        {
            get { return _commentsVisibility; }
            set { SetProperty(ref _commentsVisibility, value); }
        }

        public bool FailureReasonEnabled
        {
            get { return _failureReasonEnabled; }
            set { SetProperty(ref _failureReasonEnabled, value); }
        }

        public bool FailureReasonVisibility
        {
            get { return _failureReasonVisibility; }
            set { SetProperty(ref _failureReasonVisibility, value); }
        }

        public bool FailureReasonGliphVisibility
        {
            get { return _failureReasonGliphVisibility; }
            set { SetProperty(ref _failureReasonGliphVisibility, value); }
        }

        public bool NfcButtonVisibility
        {
            get { return _nfcButtonVisibility; }
            set { SetProperty(ref _nfcButtonVisibility, value); }
        }

        public bool SaveButtonVisibility
        {
            get { return _saveButtonVisibility; }
            set { SetProperty(ref _saveButtonVisibility, value); }
        }

        public bool QrButtonVisibility
        {
            get { return _qrButtonVisibility; }
            set { SetProperty(ref _qrButtonVisibility, value); }
        }

        public bool FormsArrowVisibility
        {
            get => _formsArrowVisibility;
            set
            {
                SetProperty(ref _formsArrowVisibility, value);
            }
        }

        public string FormTitle
        {
            get => _formTitle;
            set
            {
                SetProperty(ref _formTitle, value);
            }
        }

        public bool FormsIsEnabled
        {
            get => _formsIsEnabled;
            set
            {
                SetProperty(ref _formsIsEnabled, value);
            }
        }

        public string FormArrowText
        {
            get => _formArrowText;
            set
            {
                SetProperty(ref _formArrowText, value);
            }

        }
        public bool FormsVisibility
        {
            get => _formsVisibility;
            set
            {
                SetProperty(ref _formsVisibility, value);
            }
        }

        /// <summary>
        /// Shares the AlreadyHandlingTap guard with Save, so the form cannot be opened twice from
        /// repeated taps.
        /// </summary>
        public DelegateCommand NavigateToFormCommand => _navigateToFormCommand ?? (_navigateToFormCommand = new DelegateCommand(NavigateToForm, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));


        /// <summary>
        /// Reattaches the tour ids before opening FormPage. With no form loaded, it shows a toast
        /// and calls SetupForms again to retry loading.
        /// </summary>
        private async void NavigateToForm()
        {
            try
            {
                AlreadyHandlingTap = true;
                var navigationParameters = new NavigationParameters();
                if (_locationFormItem != null)
                {
                    _locationFormItem.TourId = _tourLocation.TourId;
                    _locationFormItem.TourDefinitionLocationId = _tourLocation.TourDefinitionLocationId;
                    navigationParameters.Add("FormItem", _locationFormItem);
                    await _navigationService.NavigateAsync("FormPage", navigationParameters);
                }
                else
                {
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                    SetupForms();
                }
                AlreadyHandlingTap = false;
            }
            catch (OperationCanceledException operationCanceledException)
            {
                _loggingService.Warn($"NavigateToForm=>: {operationCanceledException.Message}");
                _loggingService.Debug($"NavigateToForm=>: {operationCanceledException.StackTrace}");
            }
        }

        /// <summary>
        /// Has no CanExecute guard, unlike the save, form and incident commands.
        /// </summary>
        public DelegateCommand ScanNfcCommand => _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(ScanNfc));

        /// <summary>
        /// Acts only on iOS. It records the "UsingNFCScanner" property and starts a scan whose
        /// result arrives through the NewTag event handled by HandleNFCTag. An
        /// InvalidOperationException is treated as a device without NFC and shows a toast.
        /// </summary>
        private void ScanNfc()
        {
            if (_device.RuntimePlatform == _device.iOS)
            {
                try
                {
                    _applicationProperties.SaveProperty("UsingNFCScanner", true, true);
                    _nfcScannerService.ScaniOS();
                }
                catch (OperationCanceledException)
                {
                    _loggingService.Trace("NFC scanner operation has been cancelled");
                }
                catch (InvalidOperationException ex)
                {
                    _loggingService.Trace("ScanNFC device do not have NFC functinality" + ex.Message);
                    _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
                }
            }
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToNotesCommand
        {
            get
            {
                if (_navigateToNotesCommand == null)
                {
                    _navigateToNotesCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToNotes);
                }

                return _navigateToNotesCommand;
            }
        }

        /// <summary>
        /// Builds up to three note sections: tour notes, location notes and tour definition
        /// location notes. Any that are blank are skipped, and the dictionary is sent to NotesPage.
        /// </summary>
        private async void NavigateToNotes(ItemTappedEventArgs obj)
        {
            var navParameters = new NavigationParameters();
            var notesDictionary = new Dictionary<NotesPageViewModel.NoteSection, string>();

            if (TourNotesAvailable())
            {
                notesDictionary.Add(NotesPageViewModel.NoteSection.NOTE_ONE, TourNotes);
            }

            if (LocationNotesAvailable())
            {
                notesDictionary.Add(NotesPageViewModel.NoteSection.NOTE_TWO, _tourLocation.Notes);
            }

            if (TourDefinitionLocationsAvailable())
            {
                notesDictionary.Add(NotesPageViewModel.NoteSection.NOTE_THREE, _tourLocation.TourDefinitionLocationNotes);
            }

            navParameters.Add("noteInfo", notesDictionary);
            var paramsKeys = navParameters.Keys;

            if (paramsKeys?.Count() > 0)
            {
                await _navigationService.NavigateAsync("NotesPage", navParameters);
            }
        }

        public DelegateCommand<ItemTappedEventArgs> ScanQrCommand
        {
            get
            {
                if (_scanQrCommand == null)
                {
                    _scanQrCommand = new DelegateCommand<ItemTappedEventArgs>(ScanQR);
                }

                return _scanQrCommand;
            }
        }

        /// <summary>
        /// Asks for camera permission first. After Scan completes it subscribes for the "tagCode"
        /// message that carries the scanned code.
        /// </summary>
        private async void ScanQR(ItemTappedEventArgs obj)
        {

            if (await _mediaService.GetCameraPermission())
            {
                await _scannerService.Scan();
                HandleLocationQRCode();
            }
            else
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"), null);
            }
        }

        /// <summary>
        /// The handler unsubscribes on its first message, so each subscription applies exactly one
        /// QR code through HandleQRCodeOrTag.
        /// </summary>
        private void HandleLocationQRCode()
        {
            MessagingCenter.Subscribe<string>(this, "tagCode", (QrTagCode) =>
            {
                MessagingCenter.Unsubscribe<string>(this, "tagCode");
                HandleQRCodeOrTag(QrTagCode);
            });
        }

        public DelegateCommand CreateIncidentCommand => _createIncidentCommand ?? (_createIncidentCommand = new DelegateCommand(NavigateToSelectIncidentType, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Sends the tour and location ids to the incident type list, blocking other guarded taps
        /// until the navigation call returns.
        /// </summary>
        private async void NavigateToSelectIncidentType()
        {
            AlreadyHandlingTap = true;

            var navParameters = new NavigationParameters();
            navParameters.Add("TourId", _tourLocation.TourId);
            navParameters.Add("LocationId", _tourLocation.LocationId);

            await _navigationService.NavigateAsync("IncidentTypesListPage", navParameters);

            AlreadyHandlingTap = false;
        }
    }
}
