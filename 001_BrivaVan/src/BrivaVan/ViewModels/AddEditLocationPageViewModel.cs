/*
 * Backs the page that adds a new site location or edits an existing one, tracking what changed and
 * handing the result to a save workflow. Prism calls OnNavigatingTo first, which loads the pickers
 * and, in edit mode, copies the chosen location into the bindable fields; OnNavigatedTo then
 * attaches the NFC handlers and seeds the change-tracking dictionary. Each edited field's setter
 * calls EnableSaveButtonOnEditPage, which compares the field with the original location and
 * enables saving while any field differs. Tag codes arrive from a QR scan through a
 * messaging-center message or from NFC events, and are validated before being stored. Saving asks
 * for confirmation for inactive locations, checks field lengths, runs the workflow and navigates
 * back asking for a sync.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using Unity;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;

namespace BrivaVan.ViewModels
{
	public class AddEditLocationPageViewModel : BindableBase, INavigationAware
    {
        private readonly IScannerService _scannerService;
        private readonly INavigationService _navigationService;
        private readonly ILocationProvider _locationProvider;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IConfigurationManager _configurationManager;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ILoggingService _loggingService;
        private readonly IDataService _dataService;
        private readonly ISaveSiteLocationWorkFlow _saveSiteLocationWorkFlow;
        private readonly IPermissionHelper _permissionHelper;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IMessagingCenter _messagingCenter;

        /// <summary>
        /// Keys of _fieldChangesDictionary, one per field whose difference from the original
        /// location can enable saving.
        /// </summary>
        enum FieldChanges
        {
            LocationName, 
            Notes, 
            LocationType, 
            TagCode, 
            GPS, 
            TourPoint
        };

        /// <summary>
        /// Unity builds the view model through this constructor; the NFC scanner and data service
        /// are not parameters here and are resolved from the Xamarin.Forms DependencyService
        /// instead.
        /// </summary>
        [InjectionConstructor]
        public AddEditLocationPageViewModel(ILoggingService loggingService,
            INavigationService navigationService, ILocationProvider locationProvider, IScannerService scannerService,
            IAlertService alertService, IActivityIndicatorService activityIndicatorService, ITranslator translator,
            ISaveSiteLocationWorkFlow saveSiteLocationWorkFlow, IConfigurationManager configurationManager,
            IPermissionHelper permissionHelper, IXamarinFormsDeviceWrapper device, IMessagingCenter messagingCenter)
        {
            _navigationService = navigationService;
            _scannerService = scannerService;
            _locationProvider = locationProvider;
            _loggingService = loggingService;

            _alertService = alertService;
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _alertService = alertService;
            _dataService = DependencyService.Get<IDataService>();
            _activityIndicatorService = activityIndicatorService;

            _saveSiteLocationWorkFlow = saveSiteLocationWorkFlow;
            _translator = translator;
            _configurationManager = configurationManager;
            _permissionHelper = permissionHelper;
            _device = device;
            _messagingCenter = messagingCenter;
        }

        /// <summary>
        /// Takes every dependency explicitly, including the NFC scanner and data service that the
        /// injection constructor resolves itself.
        /// </summary>
        public AddEditLocationPageViewModel(ILoggingService loggingService,
            INavigationService navigationService, ILocationProvider locationProvider, IScannerService scannerService,
            IAlertService alertService, IActivityIndicatorService activityIndicatorService, ITranslator translator,
            ISaveSiteLocationWorkFlow saveSiteLocationWorkFlow, IConfigurationManager configurationManager,
            IPermissionHelper permissionHelper, INfcScannerService nfcScannerService,
            IDataService dataService, IXamarinFormsDeviceWrapper device, IMessagingCenter messagingCenter)
        {
            _navigationService = navigationService;
            _scannerService = scannerService;
            _locationProvider = locationProvider;
            _loggingService = loggingService;

            _alertService = alertService;
            _alertService = alertService;

            _activityIndicatorService = activityIndicatorService;

            _saveSiteLocationWorkFlow = saveSiteLocationWorkFlow;
            _translator = translator;
            _configurationManager = configurationManager;
            _permissionHelper = permissionHelper;
            _nfcScannerService = nfcScannerService;
            _dataService = dataService;
            _device = device;
            _messagingCenter = messagingCenter;
        }
        
        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private string _locationName = string.Empty;

        private bool _saveLocationIsEnabled;

        public bool SaveLocationIsEnabled
        {
            get => _saveLocationIsEnabled;
            set => SetProperty(ref _saveLocationIsEnabled, value);
        }

        private ServiceDelivery_Location _selectedSiteLocation;

        public ServiceDelivery_Location SelectedSiteLocation
        {
            get => _selectedSiteLocation;
            set => SetProperty(ref _selectedSiteLocation, value);
        }

        private bool _emptyLocationNameVisiblity;

        public bool EmptyLocationNameVisiblity
        {
            get => _emptyLocationNameVisiblity;
            set => SetProperty(ref _emptyLocationNameVisiblity, value);
        }

        private bool _exceedNameVisibility;
        public bool ExceedNameVisibility
        {
            get => _exceedNameVisibility;
            set => SetProperty(ref _exceedNameVisibility, value);
        }
        
        /// <summary>
        /// Reading the name also refreshes both error flags. For example, a whitespace-only name
        /// sets EmptyLocationNameVisiblity, and a 51-character name sets ExceedNameVisibility.
        /// </summary>
        public string LocationName
        {
            get
            {
                EmptyLocationNameVisiblity = string.IsNullOrWhiteSpace(_locationName);
                ExceedNameVisibility = !string.IsNullOrWhiteSpace(_locationName) && _locationName.Length > 50;
                return _locationName;
            }
            set
            {
                SetProperty(ref _locationName, value);
                // Runs after SetProperty whether or not the value actually changed, so the name's
                // change entry is recomputed on every assignment.
                EnableSaveButtonOnEditPage(true, false, false, false, false);
            }
        }

        private bool _notesErrorVisibility;
        public bool NotesErrorVisibility
        {
            get => _notesErrorVisibility;
            set => SetProperty(ref _notesErrorVisibility, value);
        }

        private string _notes = string.Empty;

        public string Notes
        {
            get
            {
                // The error flag shows once the notes reach 100 characters, while
                // MandatoryFieldsOk only rejects notes longer than 100.
                NotesErrorVisibility = !string.IsNullOrEmpty(_notes) && _notes.Length >= 100;
                return _notes;
            }
            set
            {
                SetProperty(ref _notes, value);
                EnableSaveButtonOnEditPage(false, true, false, false, false);
            }
        }

        private LocationType _selectedLocationType;

        public LocationType SelectedLocationType
        {
            get => _selectedLocationType;
            set
            {
                // A null from the picker is ignored, so the previous type stays selected and
                // SelectedLocationType.Id can be read without a null check once a type has been
                // set.
                if (value == null) return;
                SetProperty(ref _selectedLocationType, value);
                EnableSaveButtonOnEditPage(false, false, true, false, false);
            }
        }

        private IList<LocationType> _locationTypes = new List<LocationType>();
       
        public IList<LocationType> LocationTypes
        {
            get => _locationTypes;
            set => SetProperty(ref _locationTypes, value);
        }

        private LocationTagType _selectedTagType;

        public LocationTagType SelectedTagType
        {
            get => _selectedTagType;
            set
            {
                // Null is ignored here as well, so a tag type, once chosen, is never cleared
                // through this setter.
                if (value == null) return;
                SetProperty(ref _selectedTagType, value);
            }
        }

        private IList<LocationTagType> _tagTypes = new List<LocationTagType>();

        public IList<LocationTagType> TagTypes
        {
            get => _tagTypes;
            set => SetProperty(ref _tagTypes, value);
        }
   
        private bool _isInactive;

        public bool IsInactive
        {
            get => _isInactive;
            set => SetProperty(ref _isInactive, value);
        }

        /// <summary>
        /// Parent of a location being added, taken from the "SelectedSiteId" navigation parameter
        /// in add mode; GetParentId uses it only when there is no SelectedSiteLocation.
        /// </summary>
        private Guid? _parentId { get; set; }

        private bool _isEdit;

        public bool IsEdit
        {
            get => _isEdit;
            set => SetProperty(ref _isEdit, value);
        }

        private bool _tourPointToggleAllowed = true;

        public bool TourPointToggleAllowed
        {
            get => _tourPointToggleAllowed;
            set => SetProperty(ref _tourPointToggleAllowed, value);
        }

        private string _sitePath = string.Empty;

        public string SitePath
        {
            get => _sitePath;
            set => SetProperty(ref _sitePath, value);
        }

        private string _coordinates;

        public string Coordinates
        {
            get => _coordinates;
            set => SetProperty(ref _coordinates, value);
        }

        private string _tagCode;

        /// <summary>
        /// Holds the real scanned or stored tag code. TagCode only carries the display text
        /// "SetText", and it is this value that is compared with the original and passed to the
        /// save workflow.
        /// </summary>
        private string HiddenTagCode { get; set; }

        public string TagCode
        {
            get => _tagCode;
            // Assigning TagCode is what triggers the tag change check, so HiddenTagCode must
            // already hold the new code when this setter runs.
            set
            {
                SetProperty(ref _tagCode, value);
                EnableSaveButtonOnEditPage(false, false, false, true, false);
            }
        }

        private bool _tagCodePickerEnabled;

        public bool TagCodePickerEnabled
        {
            get => _tagCodePickerEnabled;
            set => SetProperty(ref _tagCodePickerEnabled, value);
        }

        private bool _saveLocationButtonVisibility;

        public bool SaveLocationButtonVisibility
        {
            get => _saveLocationButtonVisibility;
            set => SetProperty(ref _saveLocationButtonVisibility, value);
        }

        private bool _nfcButtonVisibility;

        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set => SetProperty(ref _nfcButtonVisibility, value);
        }

        /// <summary>
        /// Latest GPS fix from GetCoordinate; it stays null until a fix succeeds, and
        /// ExecuteSaveLocationWorkflow then falls back to the original location's coordinates.
        /// </summary>
        private GPSData gpsData { get; set; }

        private bool _isTourPoint;

        public bool IsTourPoint
        {
            get => _isTourPoint;
            set 
            {
                SetProperty(ref _isTourPoint, value);
                // Six arguments are passed because the tour-point flag is the method's last
                // optional parameter.
                EnableSaveButtonOnEditPage(false, false, false, false, false, true);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the text is always visible on Android and on iOS
        /// only when the NFC scanner reports it is available.
        /// </summary>
        public bool NfcSwipeTextIsVisible => (_device.RuntimePlatform == _device.Android ||_device.RuntimePlatform == _device.iOS && _nfcScannerService.IsAvailable);

        public string NfcSwipePrompt => _device.RuntimePlatform == _device.iOS ? _translator.GetValue("NfcSwipePromptiOS") : _translator.GetValue("NfcSwipePromptAndroid");

        private DelegateCommand _saveLocationCommand;
        /// <summary>
        /// CanExecute needs both no tap in progress and a pending change; ObservesProperty
        /// re-raises CanExecuteChanged when either property changes.
        /// </summary>
        public DelegateCommand SaveLocationCommand =>
            _saveLocationCommand ?? (_saveLocationCommand = new DelegateCommand(SaveLocation, () => !AlreadyHandlingTap && SaveLocationIsEnabled)
                                                            .ObservesProperty(() => AlreadyHandlingTap)
                                                            .ObservesProperty(() => SaveLocationIsEnabled));

        private DelegateCommand _scanQRCommand;
        public DelegateCommand ScanQRCommand =>
            _scanQRCommand ?? (_scanQRCommand = new DelegateCommand(ScanQR, () => !AlreadyHandlingTap)
                                                .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// async void, so the finally block is what resets AlreadyHandlingTap after the scan or the
        /// permission alert.
        /// </summary>
        private async void ScanQR()
        {
            try
            {
                AlreadyHandlingTap = true;

                if (await _permissionHelper.IsPermissionGranted(Permission.Camera))
                {
                    await _scannerService.Scan();
                    // The subscription is registered only after the awaited scan returns.
                    SetQRCodeFromScanner();
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"));
                }
            }
            finally { AlreadyHandlingTap = false; }
        }

        private void SetQRCodeFromScanner()
        {
            // The handler unsubscribes itself on the first "tagCode" message, so one subscription
            // handles at most one scanned code.
            _messagingCenter.Subscribe<string>(this, "tagCode", (qRtagCode) =>
            {
                _messagingCenter.Unsubscribe<string>(this, "tagCode");
                HandleQRCodeOrTag(qRtagCode, TagType.Qr);
            });
        }

        private DelegateCommand _getCoordinateCommand;
        public DelegateCommand GetCoordinateCommand =>
            _getCoordinateCommand ?? (_getCoordinateCommand = new DelegateCommand(GetCoordinate, () => !AlreadyHandlingTap)
                                                                .ObservesProperty(() => AlreadyHandlingTap));

        private async void GetCoordinate()
        {
            try
            {
                AlreadyHandlingTap = true;

                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                // The local gpsData shadows the field, which is why the field is assigned through
                // this.gpsData below.
                var (gpsData, operationDetail) = await _locationProvider.GetLocationAsync(60);

                if (operationDetail.IsError)
                {
                    await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                    // Returning early still runs the finally block, so the loader is hidden and
                    // taps are re-enabled on error too.
                    return;
                }

                this.gpsData = gpsData;

                // Only a marker shown to the user; the actual latitude and longitude stay in
                // gpsData.
                Coordinates = "Has Data";
                EnableSaveButtonOnEditPage(false, false, false, false, true);
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false, _translator.GetValue("Loading"));
                AlreadyHandlingTap = false;
            }
        }

        private bool _alreadyHandlingTap;

        /// <summary>
        /// Shared busy flag that disables the QR and coordinate commands and the save command while
        /// one of the handlers is running.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        private async void SaveLocation()
        {
            try
            {
                AlreadyHandlingTap = true;

                // The || short-circuits, so the inactive confirmation popup is shown only when
                // IsInactive is set; declining it skips validation and saving entirely.
                var shouldSave = !IsInactive || await ShowConfirmationPopup();

                if (shouldSave && MandatoryFieldsOk())
                    await ExecuteSaveLocationWorkflow();
            }
            finally { AlreadyHandlingTap = false; }
        }

        /// <summary>
        /// The alerts are not awaited, so the method returns false immediately while the alert is
        /// still showing. Reading LocationName and Notes here also refreshes their error flags
        /// through the getters.
        /// </summary>
        private bool MandatoryFieldsOk()
        {
            if (string.IsNullOrEmpty(LocationName))
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("EmptyName"));
                return false;
            }

            if (LocationName.Length > 50)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("ExceedNameCharacters"));
                return false;
            }

            // Null notes give a null length, which compares as false and passes. For example, 100
            // characters pass and 101 fail.
            if (Notes?.Length > 100)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("NoteExceedMaximumCharacters"));
                return false;
            }

            return true;
        }
        /// <summary>
        /// Per-field "differs from the original" flags; the save button is enabled while any of
        /// them is true.
        /// </summary>
        private Dictionary<FieldChanges, bool> _fieldChangesDictionary = new Dictionary<FieldChanges, bool>();
        /// <summary>
        /// Stays false until OnNavigatedTo runs in edit mode, so setter calls made while
        /// InitEditPageInfo copies the original values are ignored.
        /// </summary>
        private bool _editPageHasInited;

        /// <summary>
        /// Each true argument recomputes only that field's entry against SelectedSiteLocation;
        /// entries for other fields keep their last value. For example, renaming "A" to "B" marks
        /// the name entry true, and renaming it back to "A" marks it false, disabling save if no
        /// other entry is true.
        /// </summary>
        private void EnableSaveButtonOnEditPage(bool locationNameHasChanged = false, bool notesHasChanged = false, bool locationTypeHasChanged = false, bool tagCodeHasChanged = false, bool gpsHasChanged = false, bool tourPointHasChanged = false)
        {
            // In add mode this stays false, so the setters never change SaveLocationIsEnabled,
            // which InitFieldChangesDictionaryOnEditMode has already set to true.
            if (!_editPageHasInited)
                return;

            if (locationNameHasChanged)
            {
                _fieldChangesDictionary[FieldChanges.LocationName] =
                    LocationName != SelectedSiteLocation?.Name;
            }

            if (notesHasChanged)
            {
                // SaveLocationIsEnabled is also assigned here and in the type branch, but the
                // final line overwrites it from the whole dictionary anyway.
                _fieldChangesDictionary[FieldChanges.Notes] = SaveLocationIsEnabled =
                    Notes != SelectedSiteLocation?.Notes;
            }

            if (locationTypeHasChanged)
            {
                _fieldChangesDictionary[FieldChanges.LocationType] = SaveLocationIsEnabled =
                    SelectedLocationType.Id != SelectedSiteLocation?.TypeId;
            }

            if (tagCodeHasChanged)
            {
                _fieldChangesDictionary[FieldChanges.TagCode] = HiddenTagCode != SelectedSiteLocation?.TagCode;
            }

            if (gpsHasChanged)
            {
                // Both coordinates must differ for the entry to be true. For example, a new fix
                // with a different latitude but the same longitude leaves it false.
                _fieldChangesDictionary[FieldChanges.GPS] = ((decimal)gpsData.Lat != SelectedSiteLocation?.GPSLatitude && (decimal)gpsData.Lng != SelectedSiteLocation?.GPSLongitude);
            }

            if (tourPointHasChanged)
            {
                // SelectedSiteLocation is dereferenced directly here, so this path needs an
                // original location, which only exists in edit mode.
                _fieldChangesDictionary[FieldChanges.TourPoint] = IsTourPoint != SelectedSiteLocation.TourPoint;
            }

            // The indexer assignments above also create missing keys, so the TourPoint entry
            // counts here even when initialization did not add it.
            SaveLocationIsEnabled = _fieldChangesDictionary.Values.Contains(true);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _nfcScannerService.NewTag += HandleNewTag;
            _nfcScannerService.CancelTag += CancelTag;
            _nfcScannerService.CloseWriteTag += AfterWriteTagOperation;

            // Runs after OnNavigatingTo has filled the fields, so the dictionary starts from the
            // original values with every entry false.
            InitFieldChangesDictionaryOnEditMode();

            if (!string.IsNullOrEmpty(parameters.GetValue<string>("LocationPath")))
            {
                // Shown as the translated "Path" label, a colon and the passed path; an empty or
                // missing path leaves SitePath unchanged.
                SitePath = _translator.GetValue("Path") + ": " + parameters.GetValue<string>("LocationPath");
            }
        }

        private void CancelTag(object sender, EventArgs e)
        {
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Undoes what WriteSerialIdToTag set up: write mode off and loader hidden, then an alert
        /// for any positive error code.
        /// </summary>
        private async void AfterWriteTagOperation(object sender, NfcTag e)
        {
            _nfcScannerService.IsWrite = false;
            _activityIndicatorService.ShowLoading(false);
            if (e.errorCode > 0) {await _alertService.DisplayAlertForCode(e.errorCode);}
        }

        private void InitFieldChangesDictionaryOnEditMode()
        {
            if (IsEdit)
            {
                _editPageHasInited = true;

                // On a second visit the entries are kept as they are, so changes already tracked
                // on this instance are not reset.
                if (_fieldChangesDictionary.Any()) //the user saved and got back to this screen.
                {
                    return;
                }

                _fieldChangesDictionary.Add(FieldChanges.GPS, false);
                _fieldChangesDictionary.Add(FieldChanges.LocationName, false);
                _fieldChangesDictionary.Add(FieldChanges.LocationType, false);
                _fieldChangesDictionary.Add(FieldChanges.Notes, false);
                _fieldChangesDictionary.Add(FieldChanges.TagCode, false);

                // The TourPoint key is seeded only when the original location is already a tour
                // point, which is when TourPointToggleAllowed is false.
                if (!TourPointToggleAllowed)
                {
                    _fieldChangesDictionary.Add(FieldChanges.TourPoint, false);
                }
            }
            else
            {
                // Adding a location has no original to compare with, so saving is allowed from the
                // start.
                SaveLocationIsEnabled = true;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            Title = parameters.GetValue<bool>("IsEditPage") ? _translator.GetValue("EditLocation") : _translator.GetValue("AddLocation");

            // In edit mode this is the location being edited; in add mode it is the parent whose
            // Id becomes _parentId.
            var siteLocation = parameters.GetValue<ServiceDelivery_Location>("SelectedSiteId");

            NfcButtonVisibility = _device.RuntimePlatform == _device.iOS && _nfcScannerService.IsAvailable; 

            // Tag and location types are loaded only while the lists are empty, so returning to
            // the page reuses the lists already loaded.
            if (!TagTypes.Any())
            {
                TagTypes = _dataService.GetLocationTagTypes();
            }

            if (!LocationTypes.Any())
            {
                LocationTypes = _dataService.GetLocationTypes();
            }
            
            if (parameters.GetValue<bool>("IsEditPage"))
            {
                InitEditPageInfo(siteLocation);
            }
            else
            {
                if (siteLocation != null)
                    _parentId = siteLocation.Id;
            }
        }
        
        /// <summary>
        /// Expects a non-null location: SelectedSiteLocation.TourPoint is read without a null
        /// check. The setters fired here do nothing yet because _editPageHasInited is still false.
        /// </summary>
        private void InitEditPageInfo(ServiceDelivery_Location siteLocation)
        {
            SelectedSiteLocation = siteLocation;
            // An existing tour point gets TourPointToggleAllowed set to false.
            TourPointToggleAllowed = !SelectedSiteLocation.TourPoint;
            LocationName = SelectedSiteLocation.Name;
            Notes = SelectedSiteLocation.Notes;
            IsEdit = true;
            IsTourPoint = siteLocation.TourPoint;

            if (SelectedSiteLocation?.TypeId != null)
            {
                // If no type has a matching Id, FirstOrDefault returns null and the setter ignores
                // it.
                SelectedLocationType = LocationTypes.FirstOrDefault(l => l.Id == SelectedSiteLocation.TypeId);
            }

            if (SelectedSiteLocation?.TagTypeId != null)
            {
                SelectedTagType = TagTypes.FirstOrDefault(t => t.Id == SelectedSiteLocation.TagTypeId);
                // The display text is set before HiddenTagCode here, which is harmless only
                // because change tracking is not yet active.
                TagCode = "SetText";
                HiddenTagCode = SelectedSiteLocation.TagCode;
                TagCodePickerEnabled = true;
            }

            // The marker is shown only when both latitude and longitude are stored.
            if (SelectedSiteLocation.GPSLatitude != null)
            {
                if(SelectedSiteLocation.GPSLongitude != null)
                {
                    Coordinates = "Has Data";
                }
            }
        }

        /// <summary>
        /// Detaches the NewTag and CloseWriteTag handlers that OnNavigatedTo attached.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            _nfcScannerService.NewTag -= HandleNewTag;
            _nfcScannerService.CloseWriteTag -= AfterWriteTagOperation;
        }

        public void HandleNewTag(object sender, NfcTag nfcTag)
        {
            HandleQRCodeOrTag(nfcTag.scannedCode, TagType.Nfc, nfcTag.IsReadFromSerialId);
        }

        private async Task ExecuteSaveLocationWorkflow()
        {

            try
            {
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                var parentId = GetParentId();
                // An existing location keeps its Id; a new one gets a fresh Guid.
                var siteId = SelectedSiteLocation?.Id ?? Guid.NewGuid();
               
                // Coordinates come from a fresh fix when there is one, otherwise from the original
                // location, and are null when adding without a fix.
                var result = _saveSiteLocationWorkFlow.Execute(LocationName, Notes, SelectedLocationType,
                    SelectedTagType, HiddenTagCode, parentId, siteId, gpsData?.Lat ?? (double?)SelectedSiteLocation?.GPSLatitude,
                    gpsData?.Lng ?? (double?)SelectedSiteLocation?.GPSLongitude, IsTourPoint, IsInactive, IsEdit);
                
               // ConfigureAwait(true) resumes on the captured context, so the navigation that
               // follows runs back on the UI context.
               await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, false, false, false).ConfigureAwait(true);
                
               if (result.OperationDetail.IsError)
               return;

               // Asks the previous page to sync and refresh, and tells it whether this was an
               // edit.
               var parameters = new NavigationParameters { { "MustSync", true }, { "RefreshPage", true }, { "IsEditPage", IsEdit } };
                
               await _navigationService.GoBackAsync(parameters);
            }
            finally
            {
                  _activityIndicatorService.ShowLoading(false);
            }
        }

        private Guid? GetParentId()
        {
            // Edit mode keeps the original location's parent; add mode uses the parent passed
            // during navigation.
            return SelectedSiteLocation == null ? _parentId : SelectedSiteLocation.ParentId;
        }

        private DelegateCommand _scanNfcCommand;
        /// <summary>
        /// Unlike the other commands, this one has no CanExecute, so AlreadyHandlingTap does not
        /// block it.
        /// </summary>
        public DelegateCommand ScanNfcCommand => _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(ScanNfc));

        private void ScanNfc()
        {
            try
            {
                AlreadyHandlingTap = true;
                // Only iOS starts a scan here; on other platforms the flag is set and reset
                // immediately.
                if (_device.RuntimePlatform == _device.iOS) _nfcScannerService.ScaniOS(); 
            }
            catch (OperationCanceledException) { return; }
            catch (InvalidOperationException ex)
            {
                _loggingService.Trace("ScanNfc device do not have NFC functionality" + ex.Message);
                _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
            }
            finally { AlreadyHandlingTap = false; }
        }
        
        private async Task<bool> ShowOverwritePopup()
        {
            return await _alertService.DisplayAlertAsync(_translator.GetValue("ConfirmationRequired"), _translator.GetValue("OverwritePrompt"), _translator.GetValue("Yes"), _translator.GetValue("No"));
        }

        private async Task<bool> ShowConfirmationPopup()
        {
            return await _alertService.DisplayAlertAsync(_translator.GetValue("ConfirmationRequired"), _translator.GetValue("SaveAsInactivePrompt"), _translator.GetValue("Yes"), _translator.GetValue("No"));
        }

        /// <summary>
        /// async void with a catch-all: any exception, including one from null input, is only
        /// logged at debug level and never reaches the caller.
        /// </summary>
        private async void HandleQRCodeOrTag(string scannedCode, TagType tagType, bool isReadFromSerialId = false)
        {
            try
            {
                if (!await ScannedCodeIsValid(scannedCode))
                    return;

                // An existing code, whether from the original location or an earlier scan, is
                // replaced only after the user confirms the overwrite.
                if (!string.IsNullOrEmpty(HiddenTagCode))
                {
                    if(!await ShowOverwritePopup())
                        return;
                }

                HiddenTagCode = scannedCode;
                // The tag type is chosen by matching the TagType enum's integer value with a
                // LocationTagType Id.
                SelectedTagType = TagTypes.FirstOrDefault(t => t.Id == (int)tagType);
                // HiddenTagCode is set first so that this setter's change check compares the new
                // code with the original.
                TagCode = "SetText";
                TagCodePickerEnabled = true;
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("ScanSuccess"));
            }
            catch (Exception ex)
            {
                _loggingService.Debug("exception thrown when scanning NFC tag. " + ex.Message);
            }
        }

        /// <summary>
        /// Turns NFC write mode on and shows the "TagToWrite" loader; AfterWriteTagOperation turns
        /// both off when the scanner raises CloseWriteTag.
        /// </summary>
        private void WriteSerialIdToTag()
        {
            _nfcScannerService.IsWrite = true;
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("TagToWrite"));
        }
        private async Task<bool> ShowCompatibleiOSAlert(bool isReadFromSerialId)
        {
            return await  _alertService.DisplayAlertAsync(_translator.GetValue("CompatibleiOS"), _translator.GetValue("WriteTagWarning"), _translator.GetValue("Yes"), _translator.GetValue("No"));
        }

        /// <summary>
        /// Checks run in order: length, allowed characters, then emptiness. A null code throws on
        /// .Length, which the caller's catch block logs.
        /// </summary>
        private async Task<bool> ScannedCodeIsValid(string scannedCode)
        {
            // Codes of 50 characters or more are rejected, so at most 49 are accepted.
            if (50 <= scannedCode.Length)
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("ScannedCodeInvalidRange"));
                return false;
            }

            // Allows letters, digits, spaces and ( ) . , : - _ ' % ? / \ only; the * also lets an
            // empty string match, so the next check is what rejects empty codes.
            if (!Regex.IsMatch(scannedCode, @"^([A-Za-z0-9\(\)\.\,\:\-_\'\%\?\/\\ ]*)$"))
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("ScannedCodeSpecialCharactersError"));
                return false;
            }

            if (string.IsNullOrEmpty(scannedCode))
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("ScannedCodeIsEmpty"));
                return false;
            }

            return true;
        }
    }
}
