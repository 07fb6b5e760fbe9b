/*
 * Drives the page where a user records the outcome of auditing one tour location. OnNavigatingTo
 * receives the TourLocation and decides whether it counts as visited: a saved Visited value wins,
 * then a scanned code, and otherwise the location is visited when it needs no tag scan.
 * OnNavigatedTo reads values returned by the notes, comments and photos pages, sets up the buttons
 * and loads the location's form and its question counts. Save checks the failure reason, comment
 * and mandatory questions, reads GPS, hands everything to the save workflow and goes back.
 * _tourLocation must be set by an earlier OnNavigatingTo, and AlreadyHandlingTap blocks the gated
 * commands while work is in progress.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Data;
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
    /// Implements Prism's navigation interfaces, so OnNavigatingTo runs before OnNavigatedTo on
    /// arrival and OnNavigatedFrom runs when another page is shown.
    /// </summary>
    public class AuditLocationPageViewModel : BindableBase, INavigationAware, INavigatedAware, INavigatingAware
    {
        readonly IScannerService _scannerService;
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
        /// The location being audited. It is assigned only when a "TourLocation" parameter arrives,
        /// and most members dereference it directly, so it must be set before the navigated-to
        /// logic runs.
        /// </summary>
        private TourLocation _tourLocation;
        private bool _isVisited;
        private string _comments;
        /// <summary>
        /// True only after a scanned code matched the location's TagCode. It is passed to the save
        /// workflow alongside IsVisited.
        /// </summary>
        private bool _tagScanned;
        /// <summary>
        /// Starts with one entry whose PhotoPath is empty. PhotoCount skips empty paths, so this
        /// entry is not counted.
        /// </summary>
        private ObservableCollection<PhotoItem> _photosList;
        /// <summary>
        /// Filled from the NOTE_ONE section handed back by the notes page. It can become null,
        /// which TourNotesAvailable treats as no notes.
        /// </summary>
        private string TourNotes { get; set; } = string.Empty;
        /// <summary>
        /// Stays false until OnNavigatedTo has applied its parameters, so selecting a failure
        /// reason during that setup does not open the comments page. It is false on the first
        /// arrival, so the preselection in OnNavigatingTo does not navigate either.
        /// </summary>
        private bool _canNavigate;
        /// <summary>
        /// Holds the last "UpdateTourPageUI" value received. OnNavigatedFrom passes it on to the
        /// next page.
        /// </summary>
        private bool _navigateFromCreateIncidentPage;
        private bool _notesButtonVisibility = true;
        private bool _alreadyHandlingTap;
        private int _photoCount;
        private string _title;
        /// <summary>
        /// Set whenever a location arrives. Together with a true ForceNotes, it makes OnNavigatedTo
        /// show the location notes popup.
        /// </summary>
        private bool _showForcedNotes;
        /// <summary>
        /// Starts with the not-visited colour. UpdateGpsIconColour switches between this value and
        /// the visited colour.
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
        /// Question counts filled by InitialiseFormSummary. A MandatoryCount above zero blocks
        /// saving in ValidationPassed.
        /// </summary>
        public FormSummaryItem FormSummary { get; set; } = new FormSummaryItem();
        /// <summary>
        /// The first form returned for this location. It is null when there are no forms or the
        /// location has DisableFormQuestions set.
        /// </summary>
        private FormItem _locationFormItem;
        private bool _formsArrowVisibility;
        private string _formTitle;
        private bool _formsIsEnabled;
        private string _formArrowText = "icon-arrow-right3";
        private bool _formsVisibility;
        private DelegateCommand _navigateToFormCommand;

        /// <summary>
        /// Unity builds the object through this constructor. The data service and NFC scanner come
        /// from Xamarin's DependencyService, and the device wrapper is created here.
        /// featureBaseWorkflow and networkManager are accepted but not stored.
        /// </summary>
        [InjectionConstructor]
        public AuditLocationPageViewModel(
            IApplicationProperties applicationProperties,
            ILocationProvider locationProvider,
            Features.IFeatureBaseWorkflow featureBaseWorkflow,
            ISaveTourLocationWorkFlow saveTourLocationWorkFlow,
            IAlertService alertService,
             BrivaVan.Interfaces.INetworkManager networkManager,
            IActivityIndicatorService activityIndicatorService,
            INavigationService navigationService,
            ITranslator translator,
            ILoggingService loggingService,
            IScannerService scannerService,
            IFormRetriever formRetriever,
            IConfigurationManager configurationManager,
            Features.Form.ILoadFormWorkflow loadFormWorkflow,
            IMediaService mediaService)
        {
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _loadFormWorkflow = loadFormWorkflow;
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _alertService = alertService;
            _device = new XamarinFormsDeviceWrapper();
            _activityIndicatorService = activityIndicatorService;
            _navigationService = navigationService;
            _translator = translator;
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _scannerService = scannerService;
            // Failure reasons are loaded up front because OnNavigatingTo picks the saved reason
            // out of this list.
            FailureReasons = _dataService.GetListOfSkippedReasons();
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _photosList = new ObservableCollection<PhotoItem> { new PhotoItem { PhotoPath = string.Empty } };
            _locationProvider = locationProvider;
            _formRetriever = formRetriever;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Takes every dependency explicitly, including the data service, NFC scanner and device
        /// wrapper, and otherwise sets up the same state as the injection constructor.
        /// </summary>
        public AuditLocationPageViewModel(IApplicationProperties applicationProperties, ILocationProvider locationProvider, Features.IFeatureBaseWorkflow featureBaseWorkflow, ISaveTourLocationWorkFlow saveTourLocationWorkFlow, IAlertService alertService, BrivaVan.Interfaces.INetworkManager networkManager, IActivityIndicatorService activityIndicatorService, INavigationService navigationService, ITranslator translator, ILoggingService loggingService, IScannerService scannerService, IDataService dataService, INfcScannerService nfcScannerService, IXamarinFormsDeviceWrapper device, IFormRetriever formRetriever, IConfigurationManager configurationManager, Features.Form.ILoadFormWorkflow loadFormWorkflow, IMediaService mediaService)
        {
            _applicationProperties = applicationProperties;
            _configurationManager = configurationManager;
            _loadFormWorkflow = loadFormWorkflow;
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _navigationService = navigationService;
            _translator = translator;
            _dataService = dataService;
            _loggingService = loggingService;
            _scannerService = scannerService;
            FailureReasons = _dataService.GetListOfSkippedReasons();
            _nfcScannerService = nfcScannerService;
            _photosList = new ObservableCollection<PhotoItem> { new PhotoItem { PhotoPath = string.Empty } };
            _locationProvider = locationProvider;
            _device = device;
            _formRetriever = formRetriever;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Raises change notifications so the Save, CreateIncident and NavigateToForm commands
        /// re-evaluate CanExecute. While this is true, all three are disabled.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set
            {
                SetProperty(ref _alreadyHandlingTap, value);
            }
        }

        public int PhotoCount
        {
            get { return _photoCount; }
            set { SetProperty(ref _photoCount, value); }
        }

        /// <summary>
        /// Opens CommentsPage with no parameters, unlike NavigateToCommentsPageAsync, which also
        /// passes ReadOnly and the current comment.
        /// </summary>
        private async void OnCommentRequested(object sender, EventArgs e)
        {
            await _navigationService.NavigateAsync("CommentsPage");
        }

        /// <summary>
        /// Handler for the NFC scanner's NewTag event. It forwards the sender so HandleNewTag can
        /// check where the code came from.
        /// </summary>
        private void HandleNFCTag(object sender, NfcTag nfcTag)
        {
            HandleNewTag(sender, nfcTag.scannedCode);
        }

        /// <summary>
        /// For tag type 1, which is the type tied to the NFC button, a code counts only when the
        /// sender is an INfcScannerService. Any other source shows the invalid tag type alert and
        /// the code is dropped.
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
        /// A scan is required only while the location has no saved outcome, has a tag type and has
        /// a non-blank tag code. Example: Visited null, TagTypeId 2, TagCode "  " trims to empty,
        /// so this returns false and setVisited marks the location visited straight away.
        /// </summary>
        bool RequiresTagScan()
        {
            if (PersistedStateIsNotVisited() && _tourLocation?.TagTypeId != null)
            {
                return !String.IsNullOrEmpty(_tourLocation?.TagCode?.Trim());
            }
            return false;
        }

        /// <summary>
        /// Ignores empty codes, and ignores any code when no scan is required. Otherwise it
        /// compares the code, untrimmed and case-sensitive, with the trimmed TagCode. Example:
        /// TagCode " A12 " matches a scan of "A12" but not "a12".
        /// </summary>
        private void HandleQRCodeOrTag(string scannedCode)
        {
            try
            {
                if (RequiresTagScan() && !string.IsNullOrEmpty(scannedCode))
                {
                    _tagScanned = !string.IsNullOrWhiteSpace(scannedCode) && scannedCode.Equals(_tourLocation?.TagCode?.Trim());
                    // Setting IsVisited also runs FailureReasonUiUpdates, so a mismatch re-enables
                    // the failure reason picker. The icon colour changes only on a match.
                    IsVisited = _tagScanned;
                    if (!IsVisited)
                    {
                        _alertService.DisplayInvalidScannedCode();
                    }
                    else
                    {
                        UpdateGpsIconColour(_tagScanned);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during matching resets the location to not visited and sets the
                // not-visited colour.
                _loggingService.Debug("exception thrown when scanning NFC tag. " + ex.Message);
                IsVisited = false;
                GpsIconColor = "#FF4500";
            }
        }

        public bool NotesButtonVisibility
        {
            get { return _notesButtonVisibility; }
            set { SetProperty(ref _notesButtonVisibility, value); }
        }

        public bool IsVisited
        {
            get { return _isVisited; }
            set
            {
                // FailureReasonUiUpdates runs on every assignment, even when the value is
                // unchanged. That clears SelectedFailureReason whenever the location is visited.
                SetProperty(ref _isVisited, value);
                FailureReasonUiUpdates();
            }
        }

        public string GpsIconColor
        {
            get { return _gpsIconColor; }
            set
            {
                SetProperty(ref _gpsIconColor, value);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        /// <summary>
        /// Disables the gated commands and shows the loader while away. OnNavigatedTo re-enables
        /// the commands and hides the loader on return. The NFC handler is removed so scans on
        /// other pages do not reach this location.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            AlreadyHandlingTap = true;
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
            _nfcScannerService.NewTag -= HandleNFCTag;
            parameters.Add("UpdateTourPageUI", _navigateFromCreateIncidentPage);
        }

        /// <summary>
        /// Loads a location only when a "TourLocation" parameter is present, so returning from a
        /// child page keeps the current one. Title example: LocationPath "Site A", Name "Door 3"
        /// gives "Site A &gt; Door 3", and an empty path gives "Door 3".
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("TourLocation"))
            {
                _tourLocation = (TourLocation)parameters["TourLocation"];
                Title = !String.IsNullOrEmpty(_tourLocation.LocationPath) ? string.Concat(_tourLocation.LocationPath, " > ", _tourLocation.Name) : _tourLocation.Name;
                _comments = _tourLocation.Comments;

                // A location saved as not visited gets its saved failure reason preselected. First
                // throws if no reason in FailureReasons has the location's FailureReasonId.
                if (_tourLocation.Visited != null && _tourLocation.Visited == false)
                {
                    SelectedFailureReason = FailureReasons.First(f => f.Id == _tourLocation.FailureReasonId);
                }
                _showForcedNotes = true;
            }
            // Runs on every arrival, including returns from child pages, and needs _tourLocation
            // to be set already.
            setVisited(parameters);
        }

        /// <summary>
        /// Reads results handed back by child pages: notes, comment, photos and the incident flag.
        /// Button setup depends on those values and on the visited state, so it runs only after all
        /// parameters are applied.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _activityIndicatorService.ShowLoading(true);
            _nfcScannerService.NewTag += HandleNFCTag;
            _canNavigate = false;

            if (parameters.ContainsKey("noteInfo"))
            {
                // If NOTE_ONE is missing, TryGetValue sets val to null and TourNotes becomes null.
                var d = parameters.GetValue<Dictionary<NotesPageViewModel.NoteSection, string>>("noteInfo");
                var val = String.Empty;
                d.TryGetValue(NotesPageViewModel.NoteSection.NOTE_ONE, out val);
                this.TourNotes = val;
            }

            if (parameters.ContainsKey("comment"))
            {
                _comments = (string)parameters["comment"];
            }
            if (parameters.ContainsKey("photos"))
            {
                // The photos page's collection replaces the list. Example: the placeholder plus
                // two taken photos gives a PhotoCount of 2.
                _photosList = (ObservableCollection<PhotoItem>)parameters["photos"];
                PhotoCount = _photosList.Count(a => !String.IsNullOrEmpty(a.PhotoPath));
            }
            if (parameters.ContainsKey("UpdateTourPageUI"))
            {
                _navigateFromCreateIncidentPage = parameters.GetValue<bool>("UpdateTourPageUI");
            }

            SetupButtons();

            _canNavigate = true;

            // ShowLocationNotesPopup is async void and is not awaited, so form setup continues
            // while the popup is open.
            if (_showForcedNotes && _tourLocation?.ForceNotes != null)
            {
                if ((bool)_tourLocation.ForceNotes)
                {
                    ShowLocationNotesPopup(_tourLocation);
                }
            }

            await SetupForms();
            _activityIndicatorService.ShowLoading(false);
        }

        /// <summary>
        /// Queries tour or incident forms for the current employee, duty and location. DutyId is
        /// parsed with int.Parse. Only OperationCanceledException is caught here, including one
        /// rethrown by SetupFormControl.
        /// </summary>
        private async Task SetupForms()
        {
            try
            {
                var locationFormItems = _dataService.GetForms(_configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), DataService.FormTypeQuery.TourOrIncident, 0, null, _tourLocation.TourDefinitionId, _tourLocation.TourId, _tourLocation.TourDefinitionLocationId);

                _locationFormItem = locationFormItems.Count > 0 && !_tourLocation.DisableFormQuestions ? locationFormItems[0] : null;

                if (_locationFormItem != null)
                {
                    // The form is stamped with this location's tour identifiers before it is
                    // loaded, and NavigateToForm stamps them again.
                    _locationFormItem.TourId = _tourLocation.TourId;
                    _locationFormItem.TourDefinitionLocationId = _tourLocation.TourDefinitionLocationId;
                }
                await SetupFormControl(_locationFormItem);
                // The form row is visible only when the kept form has questions. It is enabled
                // only while that form is below Completed and the location has no saved outcome.
                // The arrow shows whenever any form exists, and it becomes a checkmark once the
                // location is saved or the form is completed. Example: Visited null with status
                // Completed gives disabled and a checkmark.
                FormsVisibility = (locationFormItems.Count > 0 && _locationFormItem?.QuestionItems?.Count() > 0) ? true : false;
                FormsIsEnabled = ((locationFormItems.Count > 0 && (int?)locationFormItems[0]?.Status < (int)FormState.Completed && FormsVisibility && _tourLocation.Visited == null)) ? true : false;
                FormsArrowVisibility = locationFormItems.Count > 0 ? true : false;
                FormArrowText = _tourLocation.Visited == null ? (locationFormItems.Count > 0 && locationFormItems[0]?.Status == FormState.Completed ? "icon-checkmark" : "icon-arrow-right3") : "icon-checkmark";
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("SetupForms=>: " + ex.Message);
                _loggingService.Debug("SetupForms=>: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// A null form returns at once, leaving FormTitle and FormSummary as they were. The title
        /// and summary are refreshed only when LoadForm reports LoadOk. A cancellation is logged
        /// and rethrown to SetupForms.
        /// </summary>
        async Task SetupFormControl(FormItem tourFormItem)
        {
            if (tourFormItem == null) return;
            try
            {
                // A NotImplementedException from the multilingual plugin is logged, and loading
                // the form continues without a language code.
                LanguageCode = Plugin.Multilingual.CrossMultilingual.Current?.CurrentCultureInfo?.TwoLetterISOLanguageName;
            }catch(NotImplementedException ex)
            {
                _loggingService?.Error("CrossMultilingual Not Implemented : " + ex.Message);
            }
            try
            {
                if (await _loadFormWorkflow.LoadForm(tourFormItem, true) == FormRetriever.FormLoadState.LoadOk)
                {
                    FormTitle = tourFormItem?.Title;
                    InitialiseFormSummary(tourFormItem.QuestionItems);

                }
            }
            catch (OperationCanceledException ex)
            {
                if(_loggingService != null)
                {
                    _loggingService.Warn("SetupFormControl=>: " + ex.Message);
                    _loggingService.Debug("SetupFormControl=>: " + ex.StackTrace);
                }
                throw;
            }
        }

        /// <summary>
        /// Counts answered, optional unanswered and mandatory unanswered questions, and leaves
        /// mandatory questions marked NotApplicable out. Example: Answered, Answered,
        /// UnansweredMandatory (N/A), UnansweredMandatory gives 2, 0 and 1.
        /// </summary>
        private void InitialiseFormSummary(IEnumerable<QuestionItem> questionItems)
        {
            if (questionItems != null)
            {
                FormSummary.AnsweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.Answered);
                FormSummary.UnansweredCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredNonMandatory);
                FormSummary.MandatoryCount = questionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredMandatory && !qi.NotApplicable);

            // For a location with no saved outcome, this replaces the colour set by setVisited:
            // the visited colour appears only when it is visited and no mandatory question is
            // open.
            if (PersistedStateIsNotVisited())
                {
                    UpdateGpsIconColour(FormSummary.MandatoryCount < 1 && IsVisited);
                }
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name. An alert appears only when the location
        /// has non-empty definition notes.
        /// </summary>
        public async void ShowLocationNotesPopup(TourLocation _tourLocation)
        {
            if (!string.IsNullOrEmpty(_tourLocation?.TourDefinitionLocationNotes))
                await _alertService.DisplayAlertWithTitle(_tourLocation.TourDefinitionLocationNotes, _translator.GetValue("Notes"));
        }

        /// <summary>
        /// Order of precedence: a saved Visited value, then a ScannedCode parameter, then no scan
        /// required or already visited. Example: Visited null, TagCode "X", no ScannedCode and
        /// IsVisited false ends as not visited with the colour unchanged.
        /// </summary>
        private void setVisited(INavigationParameters parameters)
        {
            if (_tourLocation.Visited != null)
            {
                IsVisited = (bool)_tourLocation.Visited;
                UpdateGpsIconColour(IsVisited);
                return;
            }
            if (parameters.ContainsKey("ScannedCode") && !String.IsNullOrWhiteSpace(parameters.GetValue<string>("ScannedCode")))
            {
                // Returns whether or not the code matched, so a wrong code passed by navigation
                // leaves the location not visited.
                HandleQRCodeOrTag(parameters.GetValue<string>("ScannedCode"));
                return;
            }
            // Checking IsVisited keeps a location that a scan marked visited when the user comes
            // back from a child page.
            if (!RequiresTagScan() || IsVisited)
            {
                IsVisited = true;
                UpdateGpsIconColour(true);
                return;
            }
            IsVisited = false;
        }

        /// <summary>
        /// Whitespace-only tour notes count as none.
        /// </summary>
        private bool TourNotesAvailable()
        {
            if (!String.IsNullOrEmpty(TourNotes) && TourNotes.Trim().Length > 0)
            {
                return true;
            }
            return false;
        }

        private bool LocationNotesAvailable()
        {
            if (_tourLocation?.Notes != null && _tourLocation.Notes.Trim().Length > 0)
            {
                return true;
            }
            return false;
        }

        private bool TourDefinitionLocationsAvailable()
        {
            if (_tourLocation?.TourDefinitionLocationNotes != null && _tourLocation.TourDefinitionLocationNotes.Trim().Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only while Visited is null, meaning the location has no saved outcome. Both saved
        /// visited and saved not visited give false. It dereferences _tourLocation without a null
        /// check.
        /// </summary>
        private bool PersistedStateIsNotVisited()
        {
            return _tourLocation.Visited == null ? true : false;
        }

        /// <summary>
        /// The NFC button needs tag type 1, iOS, a required scan and an available scanner. The QR
        /// button needs tag type 2 and a required scan. Save is shown only before an outcome is
        /// saved, and afterwards comments show only if saved comments are non-blank.
        /// </summary>
        private void SetupButtons()
        {
            bool persistableState = PersistedStateIsNotVisited();

            NotesButtonVisibility = TourNotesAvailable() || LocationNotesAvailable();
            NfcButtonVisibility = (_tourLocation?.TagTypeId == 1 && _device.RuntimePlatform == _device.iOS) && persistableState && RequiresTagScan() && _nfcScannerService.IsAvailable;
            QrButtonVisibility = (_tourLocation?.TagTypeId == 2) && persistableState && RequiresTagScan();
            SaveButtonVisibility = persistableState;
            if (persistableState)
            {
                CommentsVisibility = true;
            }
            else
            {
                CommentsVisibility = _tourLocation?.Comments?.Trim().Length > 0;
            }
        }

        /// <summary>
        /// Visiting clears the chosen reason. The picker and its glyph are enabled only when the
        /// location is not visited and has no saved outcome, but the picker stays visible whenever
        /// it is not visited, so a saved unvisited location shows its reason read-only.
        /// </summary>
        private void FailureReasonUiUpdates()
        {
            bool persistableState = PersistedStateIsNotVisited();
            if (IsVisited)
            {
                SelectedFailureReason = null;
            }
            FailureReasonEnabled = (!IsVisited && persistableState);
            FailureReasonGliphVisibility = (FailureReasonEnabled && persistableState);
            FailureReasonVisibility = !IsVisited;

        }

        private void UpdateGpsIconColour(bool visited)
        {
            GpsIconColor = visited == true ? "#22B80E" : "#FF4500";
        }

        /// <summary>
        /// Created once on first access. ObservesProperty re-queries CanExecute whenever
        /// AlreadyHandlingTap changes.
        /// </summary>
        public DelegateCommand SaveButtonTappedCommand
        {
            get
            {
                return _saveButtonTappedCommand ?? (_saveButtonTappedCommand =
                    new DelegateCommand(SaveLocationLog, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        /// <summary>
        /// Rules are checked in order and the first failure returns false. A not-visited location
        /// needs a reason, and a reason flagged Comments needs a non-empty comment. Open mandatory
        /// questions block even a visited location and open the form. The alerts are not awaited.
        /// </summary>
        private bool ValidationPassed()
        {
            if (!IsVisited && SelectedFailureReason == null)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequired"), null);
                return false;
            }
            if (!IsVisited && SelectedFailureReason != null && SelectedFailureReason.Comments == true && string.IsNullOrEmpty(_comments))
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequiresComment"), null);
                return false;
            }
            if(FormSummary.MandatoryCount > 0)
            {
                NavigateToForm();
                _alertService.DisplayNotification(_translator.GetValue("MandatoryPrompt"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validation failures, a GPS error and a successful save all end in the finally block,
        /// which re-enables the commands and hides the loader.
        /// </summary>
        private async void SaveLocationLog()
        {
            try
            {
                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                if (ValidationPassed())
                {
                    (GPSData gpsData, OperationDetail opDetail) gpsInfo = await _locationProvider.GetLocationAsync(30);
                    if (gpsInfo.opDetail.IsError)
                    {
                        await _alertService.DisplayAlertForCode(675);
                        return;
                    }

                    // Hands the visited state, comment, scan result, failure reason and photos,
                    // including the empty placeholder, to the save workflow.
                    var result = await _saveTourLocationWorkFlow.LocationLogSaveWorkFlow(gpsInfo.gpsData, _tourLocation, IsVisited, _comments, _tagScanned, SelectedFailureReason, _photosList).ConfigureAwait(true);

                    await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true).ConfigureAwait(true);
                    if (!result.OperationDetail.IsError)
                    {
                        // On success, the previous page gets UpdateTourPageUI set to true together
                        // with the GPS reading used for the save.
                        var parameters = new NavigationParameters {
                            { "UpdateTourPageUI", true },
                            { "GpsData", gpsInfo.gpsData }
                        };
                        await _navigationService.GoBackAsync(parameters);
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("SaveLocationLog=>: " + ex.Message);
                _loggingService.Debug("SaveLocationLog=>: " + ex.StackTrace);
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        public IList<TourLocationFailureReasons> FailureReasons
        {
            get { return _failureReasons; }
            set
            {
                SetProperty(ref _failureReasons, value);
            }
        }

        /// <summary>
        /// Picking a reason flagged Comments opens the comments page once _canNavigate is true.
        /// Reselecting the same reason navigates again. A null value, as set by
        /// FailureReasonUiUpdates, never navigates.
        /// </summary>
        public TourLocationFailureReasons SelectedFailureReason
        {
            get => _selectedFailureReason;
            set
            {
                SetProperty(ref _selectedFailureReason, value);

                if (value != null && value.Comments && _canNavigate)
                {
                    NavigateToCommentsPageAsync(null);
                }
            }
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToCommentsPageCommand =>
               _navigateToCommentsPageCommand ?? (_navigateToCommentsPageCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToCommentsPageAsync));

        /// <summary>
        /// The page is read-only once the location has a saved outcome. The edited text comes back
        /// as the "comment" parameter that OnNavigatedTo reads.
        /// </summary>
        private async void NavigateToCommentsPageAsync(ItemTappedEventArgs obj)
        {
            var parameters = new NavigationParameters
            {
                { "ReadOnly", _tourLocation.Visited != null },
                {"comment", _comments }
            };
            await _navigationService.NavigateAsync("CommentsPage", parameters);
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToPhotosCollectionCommand =>
                _navigateToPhotosCollectionCommand ?? (_navigateToPhotosCollectionCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToPhotosCllectionPageAsync));

        /// <summary>
        /// Sends the current photo list and the title with special characters removed. The list
        /// comes back under "photos".
        /// </summary>
        private async void NavigateToPhotosCllectionPageAsync(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Navigate to tour location photos collection page.");
            var titleWithoutSpaces = Title.RemoveSpecialChars();
            var parameters = new NavigationParameters
            {
                { "photos", _photosList },
                { "TitleWithoutSpaces", titleWithoutSpaces },
                {"SERVICE_TYPE", ServiceType.Tour }
            };

            await _navigationService.NavigateAsync("PhotosCollectionPage", parameters);
        }

        public bool CommentsVisibility
        {
            get => _commentsVisibility;
            set
            {
                SetProperty(ref _commentsVisibility, value);
            }
        }

        public bool FailureReasonEnabled
        {
            get => _failureReasonEnabled;
            set
            {
                SetProperty(ref _failureReasonEnabled, value);
            }
        }

        public bool FailureReasonVisibility
        {
            get => _failureReasonVisibility;
            set
            {
                SetProperty(ref _failureReasonVisibility, value);
            }
        }

        public bool FailureReasonGliphVisibility
        {
            get => _failureReasonGliphVisibility;
            set
            {
                SetProperty(ref _failureReasonGliphVisibility, value);
            }
        }

        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set
            {
                SetProperty(ref _nfcButtonVisibility, value);
            }
        }
        public bool SaveButtonVisibility
        {
            get => _saveButtonVisibility;
            set
            {
                SetProperty(ref _saveButtonVisibility, value);
            }
        }

        public bool QrButtonVisibility
        {
            get => _qrButtonVisibility;
            set
            {
                SetProperty(ref _qrButtonVisibility, value);
            }
        }

        public DelegateCommand ScanNfcCommand =>
                _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(ScanNfc));

        /// <summary>
        /// Acts only on iOS. It records UsingNFCScanner and starts the iOS scan, and the tag
        /// arrives later through the NewTag event handled by HandleNFCTag.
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
                    // A device without NFC gets a toast, passed a value of 6000.
                    _loggingService.Trace("ScanNFC device do not have NFC functinality" + ex.Message);
                    _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
                }
            }
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToNotesCommand =>
                _navigateToNotesCommand ?? (_navigateToNotesCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToNotes));

        /// <summary>
        /// Collects up to three sections: tour notes, location notes and definition notes. NOTE_ONE
        /// comes back in "noteInfo" and becomes TourNotes.
        /// </summary>
        private async void NavigateToNotes(ItemTappedEventArgs obj)
        {
            var dictionaryOfNotes = new Dictionary<NotesPageViewModel.NoteSection, string>();
            var parameters = new NavigationParameters();

            if (TourNotesAvailable())
            {
                dictionaryOfNotes.Add(NotesPageViewModel.NoteSection.NOTE_ONE, TourNotes);
            }
            if (LocationNotesAvailable())
            {
                dictionaryOfNotes.Add(NotesPageViewModel.NoteSection.NOTE_TWO, _tourLocation.Notes);
            }
            if (TourDefinitionLocationsAvailable())
            {
                dictionaryOfNotes.Add(NotesPageViewModel.NoteSection.NOTE_THREE, _tourLocation.TourDefinitionLocationNotes);
            }
            parameters.Add("noteInfo", dictionaryOfNotes);

            if (parameters.Keys?.Count() > 0)
            {
                await _navigationService.NavigateAsync("NotesPage", parameters);
            }
        }

        public DelegateCommand<ItemTappedEventArgs> ScanQrCommand =>
                _scanQrCommand ?? (_scanQrCommand = new DelegateCommand<ItemTappedEventArgs>(ScanQR));

        /// <summary>
        /// Without camera permission, an alert asks the user to enable it. With permission, the
        /// scan runs and then one "tagCode" message is awaited.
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

        private void HandleLocationQRCode()
        {
            // The handler unsubscribes on its first message, so each subscription handles one
            // code.
            MessagingCenter.Subscribe<string>(this, "tagCode", (QrTagCode) =>
            {
                MessagingCenter.Unsubscribe<string>(this, "tagCode");
                HandleQRCodeOrTag(QrTagCode);
            });
        }

        public DelegateCommand CreateIncidentCommand =>
                _createIncidentCommand ?? (_createIncidentCommand = new DelegateCommand(NavigateToSelectIncidentType, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Passes the tour and location ids. The gated commands stay disabled until NavigateAsync
        /// completes.
        /// </summary>
        private async void NavigateToSelectIncidentType()
        {
            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters();
            parameters.Add("TourId", _tourLocation.TourId);
            parameters.Add("LocationId", _tourLocation.LocationId);

            await _navigationService.NavigateAsync("IncidentTypesListPage", parameters);
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Two-letter culture code captured in SetupFormControl.
        /// </summary>
        private string LanguageCode { get; set; }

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

        public DelegateCommand NavigateToFormCommand =>
               _navigateToFormCommand ?? (_navigateToFormCommand = new DelegateCommand(NavigateToForm, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// With a form, it stamps the tour ids and opens FormPage. Without one, it shows a toast
        /// and starts SetupForms again without awaiting it. ValidationPassed also calls this method
        /// while a save already holds AlreadyHandlingTap.
        /// </summary>
        private async void NavigateToForm()
        {
            try
            {

                AlreadyHandlingTap = true;
                var parameters = new NavigationParameters();

                if (_locationFormItem != null)
                {
                    _locationFormItem.TourId = _tourLocation.TourId;
                    _locationFormItem.TourDefinitionLocationId = _tourLocation.TourDefinitionLocationId;
                    parameters.Add("FormItem", _locationFormItem);
                    await _navigationService.NavigateAsync("FormPage", parameters);
                }
                else
                {
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                    SetupForms();                  
                }
                AlreadyHandlingTap = false;
            }
            catch (OperationCanceledException ex)
            {
                    _loggingService.Warn("NavigateToForm=>: " + ex.Message);
                    _loggingService.Debug("NavigateToForm=>: " + ex.StackTrace);
            }
        }
    }
}
