/*
 * Drives the audit page for a single tour. It shows the tour's locations and a donut chart of
 * progress, and switches buttons and icons to match the tour state. It reacts to QR and NFC scans
 * and to taps, and moves the tour through start, pause, resume and completion using the save
 * workflows. Prism calls OnNavigatingTo to load the tour passed as "tour", then OnNavigatedTo,
 * which subscribes to NFC tags and handles values sent back from other pages ("comment",
 * "UpdateTourPageUI", "GpsData"), and then OnNavigatedFrom, which unsubscribes. The methods share
 * _selectedTour, TourLocations, the AlreadyHandlingTap guard, SelectedFailureReason and _comments.
 * ExecuteSaveTourWorkflow consumes the last two and clears them in its finally block.
 */
using Microcharts;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Data;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Services;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Wrapper;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Implements INavigationAware, so the navigation service calls OnNavigatingTo, OnNavigatedTo
    /// and OnNavigatedFrom around each visit to this page.
    /// </summary>
    public class AuditPageViewModel : BindableBase, INavigationAware
    {
        private readonly IScannerService _scannerService;
        private readonly INavigationService _navigationService;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IDataService _dataService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;        
        private readonly ISaveTourWorkflow _saveTourWorkflow;
        private readonly IApplicationProperties _applicationProperties;
        private readonly INetworkManager _networkManager;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILocationProvider _locationProvider;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ISaveTourLocationWorkFlow _saveTourLocationWorkFlow;        
        private readonly ILoggingService _loggingService;        
        private readonly IVersionedClassNameProvider _versionedClassNameProvider;
        /// <summary>
        /// Platform checks go through this wrapper instead of the static Device class. That lets
        /// the second constructor supply its own instance.
        /// </summary>
        private readonly IXamarinFormsDeviceWrapper _device;
        /// <summary>
        /// Used only for the short delay at the start of ExecuteSaveTourWorkflow.
        /// </summary>
        private readonly ITask _task;
        private readonly IRandomiseTourService _randomiseTourService;
        private readonly IMediaService _mediaService;

        private Tour _selectedTour;
        /// <summary>
        /// Guard shared by the tap, scan, incident and save paths. BackButtonCommand,
        /// LocationTappedCommand and StartOrPauseTourCommand are disabled while it is true.
        /// </summary>
        private bool _alreadyHandlingTap = false;
        private bool _chartVisibility = false;
        private string _chartText = string.Empty;
        private Chart _tourChart;
        private IList<TourLocation> _tourLocations;
        private TourLocation _selectedTourLocation;
        private string _playPauseIcon = "icon-play4";
        private bool _isNavigating = false;
        private bool _qrButtonVisibility;
        private bool _nfcButtonVisibility;
        private bool _notesButtonVisibility = true;
        private bool _stopButtonVisibility = true;
        private string _title;
        /// <summary>
        /// Starts at half opacity (dimmed) until SetTourLocationsListOpacity sees a Started or
        /// Resumed tour.
        /// </summary>
        private double _tourLocationsListOpacity = 0.5;
        private bool _incidentButtonVisibility = false;
        private DelegateCommand<ItemTappedEventArgs> _scanQrCommand;
        private DelegateCommand _backButtonCommand;
        private DelegateCommand<ItemTappedEventArgs> _locationTappedCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToNotesCommand;
        private DelegateCommand<ItemTappedEventArgs> _startOrPauseTourCommand;
        private IList<TourLocationFailureReasons> _failureReasons;
        private TourLocationFailureReasons _selectedFailureReason;
        private DelegateCommand _navigateToIncidentCommand;
        private DelegateCommand _scanNfcCommand;
        
        /// <summary>
        /// Comment text returned through the "comment" navigation parameter. It is sent with
        /// failure-reason saves and reset to empty after every save attempt.
        /// </summary>
        private string _comments;
        /// <summary>
        /// Reported to the previous page as "UpdateAuditTourListPageUI" in OnNavigatedFrom. It is
        /// set to true after any save attempt and back to false whenever a new tour is loaded.
        /// </summary>
        private bool _updateTourListPageUi;

        /// <summary>
        /// The container uses this constructor. It gets the NFC scanner and data service from
        /// Xamarin's DependencyService and creates the device wrapper itself, instead of taking
        /// them as parameters.
        /// </summary>
        [InjectionConstructor]
        public AuditPageViewModel(
            INavigationService navigationService,
            IScannerService scannerService, IAlertService alertService, ITranslator translator, ISaveTourWorkflow saveTourWorkflow,
            IApplicationProperties applicationProperties,
            INetworkManager networkManager, IFeatureBaseWorkflow featureBaseWorkflow, IActivityIndicatorService activityIndicatorService, ILocationProvider locationProvider, ISaveTourLocationWorkFlow saveTourLocationWorkFlow, ILoggingService loggingService,
            IVersionedClassNameProvider versionedClassNameProvider, IConfigurationManager configurationManager, ITask task, IRandomiseTourService randomiseTourService, IMediaService mediaService)
        {
            _device = new XamarinFormsDeviceWrapper();
            _navigationService = navigationService;
            _scannerService = scannerService;
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _dataService = DependencyService.Get<IDataService>();
            _alertService = alertService;
            _translator = translator;
            _saveTourWorkflow = saveTourWorkflow;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _configurationManager = configurationManager;
            _locationProvider = locationProvider;
            // The failure reasons are loaded once, at construction, and are not refreshed when the
            // page is revisited.
            FailureReasons = _dataService.GetListOfSkippedReasons();
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _loggingService = loggingService;
            _versionedClassNameProvider = versionedClassNameProvider;
            _task = task;
            _randomiseTourService = randomiseTourService;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Takes every collaborator explicitly, including the NFC scanner, data service and device
        /// wrapper that the other constructor obtains on its own.
        /// </summary>
        public AuditPageViewModel(
            INavigationService navigationService,
            IScannerService scannerService, IAlertService alertService, ITranslator translator, ISaveTourWorkflow saveTourWorkflow,
            IApplicationProperties applicationProperties,
            INetworkManager networkManager, IFeatureBaseWorkflow featureBaseWorkflow, IActivityIndicatorService activityIndicatorService, ILocationProvider locationProvider, ISaveTourLocationWorkFlow saveTourLocationWorkFlow, ILoggingService loggingService,
            IVersionedClassNameProvider versionedClassNameProvider, INfcScannerService nfcScannerService, IDataService dataService,
            IXamarinFormsDeviceWrapper xamarinFormsDevice, IConfigurationManager configurationManager, ITask task, 
            IRandomiseTourService randomiseTourService, IMediaService mediaService)                        
        {
            _navigationService = navigationService;
            _scannerService = scannerService;
            _nfcScannerService = nfcScannerService;
            _dataService = dataService;
            _alertService = alertService;
            _translator = translator;
            _saveTourWorkflow = saveTourWorkflow;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _configurationManager = configurationManager;
            _locationProvider = locationProvider;
            FailureReasons = _dataService.GetListOfSkippedReasons();
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _loggingService = loggingService;
            _versionedClassNameProvider = versionedClassNameProvider;
            _device = xamarinFormsDevice;
            _task = task;
            _randomiseTourService = randomiseTourService;
            _mediaService = mediaService;
        }

        public string BackgroundContrastColor
        {
            get
            {
                // Read from configuration on every get; no change notification is raised if the
                // theme changes.
                return _configurationManager.Config.ThemeColours.MainContrast;
            }
        }
        

        /// <summary>
        /// Private, but setting it through SetProperty still raises PropertyChanged. The
        /// ObservesProperty calls on the commands rely on that to re-evaluate CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public string ChartText
        {
            get => _chartText;
            set => SetProperty(ref _chartText, value);
        }

        public bool ChartVisibility
        {
            get => _chartVisibility;
            set => SetProperty(ref _chartVisibility, value);
        }

        public Chart TourChart
        {
            get => _tourChart;
            set => SetProperty(ref _tourChart, value);
        }

        public IList<TourLocation> TourLocations
        {
            get => _tourLocations;
            set => SetProperty(ref _tourLocations, value);
        }

        public TourLocation SelectedTourLocation
        {
            get => _selectedTourLocation;
            set => SetProperty(ref _selectedTourLocation, value);
        }

        public string PlayPauseIcon
        {
            get => _playPauseIcon;
            set
            {
                SetProperty(ref _playPauseIcon, value);
            }
        }

        public bool IsNavigating
        {
            get => _isNavigating;
            set
            {
                SetProperty(ref _isNavigating, value);
            }
        }

        public bool QrButtonVisibility
        {
            get => _qrButtonVisibility;
            set => SetProperty(ref _qrButtonVisibility, value);
        }

        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set => SetProperty(ref _nfcButtonVisibility, value);
        }

        public bool NotesButtonVisibility
        {
            get => _notesButtonVisibility;
            set => SetProperty(ref _notesButtonVisibility, value);
        }

        public bool StopButtonVisibility
        {
            get => _stopButtonVisibility;
            set => SetProperty(ref _stopButtonVisibility, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public double TourLocationsListOpacity
        {
            get => _tourLocationsListOpacity;
            set => SetProperty(ref _tourLocationsListOpacity, value);
        }

        public bool IncidentButtonVisibility
        {
            get => _incidentButtonVisibility;
            set
            {
                SetProperty(ref _incidentButtonVisibility, value);
            }
        }

        /// <summary>
        /// Created lazily on first access and has no CanExecute, so it stays enabled while other
        /// taps are being handled.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> ScanQrCommand => _scanQrCommand ?? (_scanQrCommand = new DelegateCommand<ItemTappedEventArgs>(ScanQR));

        /// <summary>
        /// Asks for camera permission first; the scan runs only when permission is granted. The
        /// scanned code is not read here but arrives later through the "tagCode" message that
        /// NavigateToTourLocationByQr subscribes to.
        /// </summary>
        private async void ScanQR(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                var camPermitted = await _mediaService.GetCameraPermission();
                if (camPermitted)
                {
                    await _scannerService.Scan();

                    NavigateToTourLocationByQr();
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"), null);                    
                }            
            }
            finally
            {
                // Runs even if the permission request or the scan throws. Because the method is
                // async void, such an exception is not observed by any caller.
                AlreadyHandlingTap = false;
            }
        }

         /// <summary>
         /// One-shot subscription: the handler unsubscribes before doing any work, so only the
         /// first "tagCode" message after a scan is handled. The null sender makes HandleNewTag
         /// treat the code as a QR tag.
         /// </summary>
         private void NavigateToTourLocationByQr()
        {
            MessagingCenter.Subscribe<string>(this, "tagCode", async (qRtagCode) =>
            {
                MessagingCenter.Unsubscribe<string>(this, "tagCode");
                await HandleNewTag(null, qRtagCode);
            });
        }

        /// <summary>
        /// Disabled while AlreadyHandlingTap is true. ObservesProperty raises CanExecuteChanged
        /// whenever the guard changes.
        /// </summary>
        public DelegateCommand BackButtonCommand =>
            _backButtonCommand ?? (_backButtonCommand = new DelegateCommand(BackButtonPress, () => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap));

        private void BackButtonPress()
        {
            AlreadyHandlingTap = true;
            _navigationService.GoBackAsync();
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// The tapped location is read from SelectedTourLocation, set by the list's binding, not
        /// from the event arguments.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> LocationTappedCommand =>
            _locationTappedCommand ?? (_locationTappedCommand = new DelegateCommand<ItemTappedEventArgs>(LocationTapped, x => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Opens the notes page for the currently selected location. It has no CanExecute guard.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> NavigateToNotesCommand => _navigateToNotesCommand ?? (_navigateToNotesCommand = new DelegateCommand<ItemTappedEventArgs>(NotesTapped));

        /// <summary>
        /// True only when the location exists and its Notes has at least one non-whitespace
        /// character; a null location gives false.
        /// </summary>
        private bool LocationNotesAvailable(TourLocation tourLocation)
        {
            return tourLocation?.Notes != null && tourLocation.Notes.Trim().Length > 0;
        }

        /// <summary>
        /// Same test as LocationNotesAvailable, applied to the tour-definition notes of the
        /// location.
        /// </summary>
        private bool TourDefinitionLocationsAvailable(TourLocation tourLocation)
        {
            return tourLocation?.TourDefinitionLocationNotes != null && tourLocation.TourDefinitionLocationNotes.Trim().Length > 0;
        }

        private async void NotesTapped(ItemTappedEventArgs obj)
        {
            await NavigateToNotes(SelectedTourLocation);
        }

        /// <summary>
        /// Builds up to three note sections: the tour's notes as NOTE_ONE, the location's notes as
        /// NOTE_TWO and its definition notes as NOTE_THREE. The nullable result is compared with
        /// true, so a null tour or location leaves its section out.
        /// </summary>
        private async Task NavigateToNotes(TourLocation tourLocation)
        {
            var auditNotesAvailable = _selectedTour?.Notes.IsNotEmptyOrNullOrWhiteSpace();
            var locationNotesAvailable = tourLocation?.Notes.IsNotEmptyOrNullOrWhiteSpace();
            var locationTextAvailable = tourLocation?.TourDefinitionLocationNotes.IsNotEmptyOrNullOrWhiteSpace();

            var navigationParams = new NavigationParameters();

            var noteInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();

            if (auditNotesAvailable == true)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, _selectedTour.Notes);

            if (locationNotesAvailable == true)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_TWO, tourLocation.Notes);

            if (locationTextAvailable == true)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_THREE, tourLocation.TourDefinitionLocationNotes);

            // The dictionary is added even when no section qualified, so NotesPage can receive an
            // empty "noteInfo".
            navigationParams.Add("noteInfo", noteInfo);
            if (navigationParams.Keys?.Count() > 0)
            {
                await _navigationService.NavigateAsync("NotesPage", navigationParams);
            }

        }

        /// <summary>
        /// Sets the guard around the await so repeated taps are ignored until navigation finishes,
        /// including when it throws.
        /// </summary>
        private async void LocationTapped(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                await NavigateToTourLocationsOrNotes(SelectedTourLocation);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Routing rule: a location opens the audit location page only while the tour is Started or
        /// Resumed and the location is flexible (IsFlexibleTour == 1) or currently accessible.
        /// Every other case shows notes. For example, on a Paused tour any tap or scan goes to the
        /// notes page.
        /// </summary>
        private async Task NavigateToTourLocationsOrNotes(TourLocation tourLocation, string scannedCode = null)
        {
            if (_selectedTour.StateId == (int)TourState.Started || _selectedTour.StateId == (int)TourState.Resumed)
            {
                if (tourLocation.IsFlexibleTour == 1 || tourLocation.IsAccessible)
                {
                    await NavigateToTourLocationPage(tourLocation, scannedCode);
                }
                else
                {
                    await NavigateToNotes(tourLocation);
                }
            }
            else
            {
                await NavigateToNotes(tourLocation);
            }
        }

        /// <summary>
        /// scannedCode is null for taps, so TourTouchAndGo is true only for a scan on a
        /// touch-and-go tour. Only the tour-level notes are passed along here, not the location
        /// notes.
        /// </summary>
        private async Task NavigateToTourLocationPage(TourLocation tourLocation, string scannedCode)
        {
            var navigationParams = new NavigationParameters();
            navigationParams.Add("TourLocation", tourLocation);

            var isTouchAndGo = scannedCode != null && _selectedTour.IsTouchAndGoTour;
            navigationParams.Add("TourTouchAndGo", isTouchAndGo);            
            navigationParams.Add("ScannedCode", scannedCode);

            if (_selectedTour?.Notes.IsNotEmptyOrNullOrWhiteSpace() == true)
            {
                var noteInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, _selectedTour.Notes);
                navigationParams.Add("noteInfo", noteInfo);
            }

            await _navigationService.NavigateAsync("AuditLocationPage", navigationParams);
        }

        /// <summary>
        /// Guarded by AlreadyHandlingTap like the location tap, so a second press is ignored while
        /// a save is running.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> StartOrPauseTourCommand =>
            _startOrPauseTourCommand ?? (_startOrPauseTourCommand = new DelegateCommand<ItemTappedEventArgs>(StartOrPauseTour, x => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap));

        private async void StartOrPauseTour(ItemTappedEventArgs obj)
        {
            await ExecuteSaveTourWorkflow();
        }

        /// <summary>
        /// Maps the current state to the next state for the play/pause button: Started or Resumed
        /// goes to Paused, Paused goes to Resumed, and any other state (Waiting, Completed or
        /// unknown) goes to Started. Completed is never returned here; it is only reached through
        /// the tourStopped flag in ExecuteSaveTourWorkflow.
        /// </summary>
        private TourState GetNextTourStateId()
        {
            var nextStateId = TourState.Started;
            switch (_selectedTour.StateId)
            {
                case (int)TourState.Started:
                case (int)TourState.Resumed:
                    nextStateId = TourState.Paused;
                    break;
                case (int)TourState.Paused:
                    nextStateId = TourState.Resumed;
                    break;
                default:
                    nextStateId = TourState.Started;
                    break;
            }
            return nextStateId;
        }

        public IList<TourLocationFailureReasons> FailureReasons
        {
            get => _failureReasons;
            set => SetProperty(ref _failureReasons, value);
        }

        /// <summary>
        /// Setting a non-null reason has a side effect. If the reason requires a comment, the
        /// comments page opens first. Otherwise the tour is completed at once with the reason.
        /// Setting null, as the finally block of ExecuteSaveTourWorkflow does, only updates the
        /// value.
        /// </summary>
        public TourLocationFailureReasons SelectedFailureReason
        {
            get => _selectedFailureReason;
            set
            {
                {
                    SetProperty(ref _selectedFailureReason, value);

                    if (_selectedFailureReason != null)
                    {
                        if (FailureReasonRequiresComment(_selectedFailureReason))
                        {
                            NavigateToCommentsPage();
                        }
                        else
                        {
                            // save the comment as empty and the audit and complete in the same manner as if the audit was stopped normally using the stop button
                            ExecuteSaveTourWorkflow(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any comment sent back is handled by OnNavigatedTo under the "comment" key, which then
        /// finishes the stop.
        /// </summary>
        private async void NavigateToCommentsPage()
        {
            await _navigationService.NavigateAsync("CommentsPage");
        }

        /// <summary>
        /// Counts locations whose Visited has no value; any recorded value, including false, counts
        /// as visited.
        /// </summary>
        private bool NotAllTourLocationsVisited()
        {
            var notVisited = TourLocations.Count(tourLocation => tourLocation.Visited is null);
            return notVisited > 0;
        }

        /// <summary>
        /// Returns null when TourLocations is null, and an empty list when every location has a
        /// Visited value. Null entries are skipped. ExecuteSaveTourWorkflow passes this list to be
        /// saved with the failure reason.
        /// </summary>
        private IList<TourLocation> GetNotVisitedTourLocations()
        {
            return TourLocations?.Where(tourLocation => tourLocation != null && tourLocation.Visited is null)?.ToList();
        }

        /// <summary>
        /// Only reasons whose Comments flag is set send the user to the comments page.
        /// </summary>
        private bool FailureReasonRequiresComment(TourLocationFailureReasons selectedFailureReason)
        {
            return selectedFailureReason != null && selectedFailureReason.Comments;
        }

        /// <summary>
        /// QR is shown only while the tour is Started or Resumed and at least one unvisited
        /// location uses a QR tag. NFC visibility is computed only on iOS and additionally needs
        /// the scanner to be available; on other platforms it keeps its previous value.
        /// </summary>
        private void SetQrAndNfcButtonVisibility()
        {
            QrButtonVisibility = (_selectedTour?.StateId == (int)TourState.Started || _selectedTour?.StateId == (int)TourState.Resumed) && TourLocationsHasQRcode();

            // Applying this logic for iOS only for now
            if (_device.RuntimePlatform == _device.iOS)
            {
                NfcButtonVisibility = (_selectedTour?.StateId == (int)TourState.Started || _selectedTour?.StateId == (int)TourState.Resumed) && _nfcScannerService.IsAvailable && TourLocationHasNFCCode();
            }
        }

        /// <summary>
        /// Only unvisited NFC-tagged locations count, so the button hides once the last NFC
        /// location is visited.
        /// </summary>
        private bool TourLocationHasNFCCode()
        {
            if (TourLocations != null)
            {
                return TourLocations.Where(t => t != null && t.Visited is null && t.TagTypeId == (int)TagType.NFC).Any();
            }

            return false;
        }

        /// <summary>
        /// Same test as TourLocationHasNFCCode for QR-tagged locations.
        /// </summary>
        private bool TourLocationsHasQRcode()
        {
            if (TourLocations != null)
            {
                return TourLocations.Where(t => t != null && t.Visited is null && t.TagTypeId == (int)TagType.QR).Any();
            }

            return false;
        }

        public DelegateCommand NavigateToIncidentCommand => _navigateToIncidentCommand ?? (_navigateToIncidentCommand = new DelegateCommand(NavigateToIncidentListPage));

        /// <summary>
        /// Passes NavigateFromTour and the tour id, under the key name "TourId", to the incident
        /// list. Only OperationCanceledException is caught, logged and shown as an alert. The guard
        /// is cleared in all cases.
        /// </summary>
        private async void NavigateToIncidentListPage()
        {
            try
            {
                AlreadyHandlingTap = true;
                var navigationParams = new NavigationParameters();
                navigationParams.Add("NavigateFromTour", true);
                navigationParams.Add(nameof(TourLocation.TourId), _selectedTour.Id);
                await _navigationService.NavigateAsync("IncidentsListPage", navigationParams);
            }
            catch (System.OperationCanceledException ex)
            {
                _loggingService?.Warn("NavigateToIncidentListPage=>: " + ex.Message);
                _loggingService?.Debug("NavigateToIncidentListPage=>: " + ex.StackTrace);

                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"), null);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// The chart is visible once the tour's numeric StateId is above Waiting. Each location
        /// adds one equal segment coloured with its own Color. Ordering by Visited descending
        /// places true first, then false, then locations with no value. Locations whose Color
        /// matches the literal below count towards the label. For example, 5 locations with 2
        /// matching gives "2/5".
        /// </summary>
        private void SetTourChart()
        {
            this.ChartVisibility = _selectedTour?.StateId > (int)TourState.Waiting;

            var entries = new List<Microcharts.Entry>();
            var totalVisited = 0;
            if (this.TourLocations != null)
            {
                foreach (var tourLocation in this.TourLocations.OrderByDescending(t => t.Visited).ToList())
                {
                    if (tourLocation.Color == "#22B80E")
                    {
                        totalVisited += 1;
                    }
                    entries.Add(new Microcharts.Entry(1) { Color = SkiaSharp.SKColor.Parse(tourLocation.Color) });
                }

                this.ChartText = string.Format("{0}/{1}", totalVisited, this.TourLocations.Count);

                // Every entry has value 1 and MaxValue is the location count, so the ring is
                // divided into equal segments, one per location.
                this.TourChart = new DonutChart()
                {
                    Entries = entries,
                    BackgroundColor = SkiaSharp.SKColors.Transparent,
                    HoleRadius = 0.5F,
                    MaxValue = this.TourLocations.Count,
                    LabelTextSize = 25
                };
            }
        }

        /// <summary>
        /// Shown only when the tour has notes with a non-whitespace character.
        /// </summary>
        private void SetTourNotesButtonVisibility()
        {
            this.NotesButtonVisibility = _selectedTour?.Notes?.IsNotEmptyOrNullOrWhiteSpace() == true;
        }

        private void SetStopButtonVisibility()
        {
            // Stop is available in the three active states (Started, Resumed and Paused) and
            // hidden for Waiting, Completed or no tour.
            StopButtonVisibility = ((_selectedTour?.StateId == (int)TourState.Started) || _selectedTour?.StateId == (int)TourState.Resumed || _selectedTour?.StateId == (int)TourState.Paused);
        }

        /// <summary>
        /// Shows pause while the tour runs (Started or Resumed) and play in every other state. A
        /// null tour leaves the icon unchanged.
        /// </summary>
        private void SetPlayPauseIcon()
        {
            if (_selectedTour != null)
            {
                switch (_selectedTour.StateId)
                {
                    case (int)TourState.Started:
                    case (int)TourState.Resumed:
                        PlayPauseIcon = "icon-pause2";
                        break;
                    case (int)TourState.Waiting:
                    case (int)TourState.Paused:
                        PlayPauseIcon = "icon-play4";
                        break;
                    default:
                        PlayPauseIcon = "icon-play4";
                        break;
                }
            }
        }

        /// <summary>
        /// Full opacity only for Started or Resumed tours; any other state dims the list to 0.5.
        /// </summary>
        private void SetTourLocationsListOpacity()
        {
            if (_selectedTour != null)
            {
                switch (_selectedTour.StateId)
                {
                    case (int)TourState.Started:
                    case (int)TourState.Resumed:
                        TourLocationsListOpacity = 1;
                        break;
                    default:
                        TourLocationsListOpacity = 0.5;
                        break;
                }
            }
        }

        /// <summary>
        /// Only ever sets IsAccessible to true. A location that is not unlocked keeps whatever
        /// value it already had. For example, with Orders 0, 1 and 2 where only 0 has been visited,
        /// 0 and 1 become accessible and 2 does not. It is called only from RefreshUI, after
        /// _selectedTour has been checked for null.
        /// </summary>
        private void SetTourLocationsAccessibility()
        {
            if (TourLocations == null)
            {
                return;
            }

            if (_selectedTour.FlexibleTour)
            {
                foreach (var tourLocation in TourLocations)
                {
                    tourLocation.IsAccessible = true;
                }
            }
            else
            {
                foreach (var tourLocation in TourLocations)
                {
                    // The first location in the list is always accessible (0 is the first location)
                    if (tourLocation.Order == 0)
                    {
                        tourLocation.IsAccessible = true;
                        continue;
                    }
                    // Locations are accessible if a prerequisite location has been visited
                    // The prerequisite location's Order value is one less than the Order value of the current location
                    var prerequisiteLocation = TourLocations.FirstOrDefault(t => t.Order == tourLocation.Order - 1);
                    
                    // If the prerequisite location has been visited then this location is accessible
                    if (prerequisiteLocation?.Visited != null)
                    {
                        tourLocation.IsAccessible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes every state-driven piece of UI from _selectedTour and TourLocations. It does
        /// nothing when no tour is loaded. Accessibility is set here, so a reload is needed before
        /// scans or taps see newly unlocked locations.
        /// </summary>
        public void RefreshUI()
        {
            if (_selectedTour != null)
            {
                SetTourNotesButtonVisibility();
                SetQrAndNfcButtonVisibility();
                SetPlayPauseIcon();
                SetStopButtonVisibility();
                SetTourLocationsListOpacity();
                SetTourLocationsAccessibility();
                SetTourChart();
                SetTourIncidents();
            }
        }

        private void SetTourIncidents()
        {
            // Queries the data service on every refresh; the incident button appears as soon as
            // the tour has at least one incident.
            var tourIncidents = _dataService.GetTourIncidents(_selectedTour.Id);
            IncidentButtonVisibility = tourIncidents.Count > 0;
        }

        /// <summary>
        /// Runs each time the page is shown, including on return from other pages. The NFC handler
        /// is attached here and detached in OnNavigatedFrom, so tags are handled only while this
        /// page is displayed. A "comment" parameter takes priority over the reload and GPS
        /// parameters.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _nfcScannerService.NewTag += HandleNFCTag;
            if (parameters.ContainsKey("comment"))
            {
                _comments = (string)parameters["comment"];

                // A comment of only whitespace, such as "   ", trims to length 0. It clears the
                // reason and shows an alert instead of completing the tour.
                if (_comments?.Trim().Length < 1)
                {
                    SelectedFailureReason = null;
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequiresComment"), null);
                    IsNavigating = false;
                    return;
                }
                else
                {
                    await ExecuteSaveTourWorkflow(true);
                }

            }
            else
            {
                // Another page can request a reload of the locations, for example after a location
                // was saved.
                if (parameters.ContainsKey("UpdateTourPageUI") && parameters.GetValue<bool>("UpdateTourPageUI"))
                {
                    ReloadTourPage();
                }

                // A returned GPS fix triggers the auto-complete check, which completes the tour if
                // nothing is left unvisited.
                if (parameters.ContainsKey("GpsData"))
                {
                    await AutoCompleteTourWorkflow(parameters.GetValue<GPSData>("GpsData"));
                }
             }

            IsNavigating = false;
            _activityIndicatorService.ShowLoading(false);
        }

        /// <summary>
        /// If no unvisited location remains, or the list is null, the tour is completed. The given
        /// GPS data is used, or a fresh fix is requested when none was given. Otherwise only a sync
        /// is flagged and started. With a null list, ExecuteSaveTourWorkflow then shows the
        /// no-locations alert and stops.
        /// </summary>
        private async Task AutoCompleteTourWorkflow(GPSData savedTourLocationsGpsData)
        {
            var notVisitedLocations = GetNotVisitedTourLocations();

            if (notVisitedLocations == null || !notVisitedLocations.Any())
            {
                if (savedTourLocationsGpsData == null)
                {
                    var locationInfo = await _locationProvider.GetLocationAsync(30);
                    // If this fix is null, ExecuteSaveTourWorkflow requests one itself and checks
                    // it for errors.
                    savedTourLocationsGpsData = locationInfo.Item1;
                }

                await ExecuteSaveTourWorkflow(true, savedTourLocationsGpsData);
            }
            else
            {
                _applicationProperties.SaveProperty("MustSync", true, true);
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties,
                    true, true);
            }
        }

        private void ReloadTourPage()
        {
            if (_selectedTour != null)
            {

                this.Title = _selectedTour.Name;
                // Locations are always reloaded from the data service, not reused, so visits saved
                // elsewhere appear here.
                var tourLocations = _dataService.GetSiteLocations(_selectedTour.Id.ToString(), _selectedTour.SiteId, _selectedTour.TourDefinitionId);
                // Randomisation is applied only when the tour asks for it and at least one
                // location was returned; otherwise the list is used as loaded.
                TourLocations = _selectedTour.RandomiseTour && tourLocations != null && tourLocations.Any() ? _randomiseTourService.RandomiseLocationsWorkflow(tourLocations, _selectedTour) : tourLocations;

                // Display a toast to indicate non-flexible tours must be completed in order
                if (!_selectedTour.FlexibleTour)
                {
                    _alertService.DisplayToast(_translator.GetValue("CompleteInOrder"), 6000);
                }
            }

            // Called even when no tour is set, in which case RefreshUI does nothing.
            RefreshUI();
        }

        /// <summary>
        /// Sets the guard and shows the loading indicator while the next page opens; OnNavigatedTo
        /// clears both on return. Unsubscribing here stops NFC tags from being handled while
        /// another page is displayed.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsNavigating = true;
            AlreadyHandlingTap = true;
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
            _nfcScannerService.NewTag -= HandleNFCTag;
            parameters.Add("UpdateAuditTourListPageUI", _updateTourListPageUi);
        }

        /// <summary>
        /// Runs before the page appears. A "tour" key with a null value keeps the previous tour but
        /// still reloads the locations and resets the list-page flag.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("tour"))
            {
                if (parameters["tour"] != null)
                {
                    _selectedTour = parameters["tour"] as Tour;
                }

                ReloadTourPage();
                this._updateTourListPageUi = false;
            }
        }
        /// <summary>
        /// Passes the event sender on so that HandleNewTag can tell an NFC tag from a QR code.
        /// </summary>
        private async void HandleNFCTag(object sender, NfcTag nfcTag)
        {
            await HandleNewTag(sender, nfcTag.scannedCode);
        }

        /// <summary>
        /// Scans are accepted only while the tour is not Waiting, Completed or Paused. The tag type
        /// is NFC when the sender is the NFC scanner service, and QR for the null sender from the
        /// QR path. Touch-and-go tours record the visit directly. Other tours open the location, or
        /// its notes, as if it had been tapped.
        /// </summary>
        private async Task HandleNewTag(object sender, string scannedCode)
        {
            if (!(_selectedTour.StateId == (int)TourState.Waiting || _selectedTour.StateId == (int)TourState.Completed || _selectedTour.StateId == (int)TourState.Paused))
            {
                if (string.IsNullOrEmpty(scannedCode))
                {
                    _alertService.DisplayInvalidScannedCode();
                    return;
                }
                var isNFC = false;
                if (sender != null && sender is INfcScannerService)
                {
                    isNFC = true;
                }

                var location = FindLocationForScannedTag(scannedCode,isNFC);
                if (location != null)
                {

                    // Touch and go tours are automatically moved onto this tour location
                    if (_selectedTour.IsTouchAndGoTour)
                    {
                        // Eligible only if the location is not already visited (true), is
                        // accessible in order, and has no failure reason. After the visit, the
                        // locations are reloaded so the next one unlocks. Then the auto-complete
                        // check runs, which completes the tour if this was the last location.
                        if (location.Visited != true && location.IsAccessible && !location.FailureReasonId.HasValue)
                        {
                            // Place the tour on this task location
                            await DoTouchAndGo(location);
                            ReloadTourPage();
                            // Determine whether the tour is automatically completable at this point?
                            await AutoCompleteTourWorkflow(null);
                            SelectedTourLocation = location;
                        }
                        else
                        {
                            // An ineligible location explains itself with a toast; a location that
                            // is accessible but not eligible is reported as already visited.
                            if (!location.IsAccessible)
                            {
                                _alertService.DisplayToast($"{location.Name} {_translator.GetValue("NotAccessible")}", 6000);
                            }
                            else
                            {
                                _alertService.DisplayToast($"{location.Name} {_translator.GetValue("TourLocationVisited")}", 6000);
                            }
                        }
                    }
                    else
                    {
                        await NavigateToTourLocationsOrNotes(location, scannedCode);
                    }
                    return;
                }
                else
                {
                    _alertService.DisplayInvalidScannedCode();
                }
            }
            else
            {
                _alertService.DisplayToast(_translator.GetValue("StartTheAudit"), 6000);
            }
        }

        /// <summary>
        /// Takes a fresh GPS fix and stops with an alert if the fix reports an error. Otherwise it
        /// saves a location log marked "TourTouchAndGo". If the save succeeds and the location
        /// forces notes with non-empty definition notes, those notes are shown in an alert. The
        /// loading indicator and guard are reset in all cases.
        /// </summary>
        private async Task DoTouchAndGo(TourLocation location)
        {
            try
            {
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                var locationInfo = await _locationProvider.GetLocationAsync(30);
                if (locationInfo.Item2.IsError)
                {
                    await _alertService.DisplayAlertForCode((int)AlertMessageCode.LocationInfoNotAvailable);
                    return;
                }
                var location1 = locationInfo.Item1;
                var saveTourLocationLogResult = await _saveTourLocationWorkFlow.LocationLogSaveWorkFlow(location1, location, true, "TourTouchAndGo", true).ConfigureAwait(true);
                if (!await _alertService.CheckAndDisplayAlertIfError(saveTourLocationLogResult.OperationDetail).ConfigureAwait(true))
                {
                    if (location?.ForceNotes != null && location.ForceNotes.Value && !string.IsNullOrEmpty(location?.TourDefinitionLocationNotes))
                    {
                        await _alertService.DisplayAlertWithTitle(location.TourDefinitionLocationNotes, _translator.GetValue("Notes"));
                    }
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// A location matches only if its tag type is the scanned type and its TagCode equals the
        /// scanned code exactly, compared case-sensitively. With duplicate codes, the first in list
        /// order wins. Accessibility is not checked here; the callers check it.
        /// </summary>
        private TourLocation FindLocationForScannedTag(string scannedCode, bool isNFC)
        {
            var tagType = isNFC ? TagType.NFC : TagType.QR;

            if (TourLocations != null)
            {
                if (_selectedTour.FlexibleTour)
                {
                    var flexibleTourLocation = TourLocations.Where(tourLocation => tourLocation != null
                    && tourLocation.TagCode != null
                    && tourLocation.TagTypeId == (int)tagType
                    && tourLocation.TagCode.Equals(scannedCode)
               )?.FirstOrDefault();


                    return flexibleTourLocation is null ? null : flexibleTourLocation;
                }
                else
                {
                    var scannedLocation = TourLocations.Where(tourLocation => tourLocation != null
                     && tourLocation.TagTypeId == (int)tagType
                     && !string.IsNullOrEmpty(tourLocation.TagCode)
                     && tourLocation.TagCode.Equals(scannedCode)
                )?.FirstOrDefault();

                    if (scannedLocation?.TagTypeId == (int)tagType && scannedLocation.TagCode.Equals(scannedCode))
                    {
                        return scannedLocation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mutates the given tour in place: sets the new state, and stamps StartDate when Started
        /// or EndDate when Completed. The time is UtcNow shifted by the stored "DateTimeDiffSecs".
        /// For example, an offset of -5 gives a time five seconds before device UTC. It then copies
        /// the tour into a ServiceDelivery_Tour together with the duty and employee ids from the
        /// punch data.
        /// </summary>
        private ServiceDelivery_Tour GetUpdatedTourForStateChange(Tour selectedTour, TourState tourState)
        {
            selectedTour.StateId = (int)tourState;

            if (selectedTour.StateId == (int)TourState.Started)
            {
                selectedTour.StartDate = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
            }
            else if (selectedTour.StateId == (int)TourState.Completed)
            {
                selectedTour.EndDate = DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));
            }

            var serviceDeliveryTour = new ServiceDelivery_Tour()
            {
                TourDefinitionId = selectedTour.TourDefinitionId,
                DutyId = int.Parse(_configurationManager.PunchResponseData.DutyId),
                EmployeeId = _configurationManager.PunchResponseData.EmployeeId,
                StartDate = selectedTour.StartDate,
                EndDate = selectedTour.EndDate,
                Id = selectedTour.Id,
                TourDefinitionName = selectedTour.Name,
                TourDefinitionDescription = selectedTour.Description,
                TourDefinitionExpectedDuration = selectedTour.ExpectedDuration,
                TourDefinitionScheduleType = selectedTour.ScheduleType,
                TourDefinitionDueTime = selectedTour.DueTime,
                TourDefinitionPostTime = selectedTour.PostTime,
                TourDefinitionPreTime = selectedTour.PreTime
            };

            return serviceDeliveryTour;
        }

        /// <summary>
        /// tourStopped forces Completed; otherwise the state comes from GetNextTourStateId. A tour
        /// with no locations, or a GPS error, ends with an alert before anything is saved. Because
        /// the finally block still runs on these early returns, the failure reason and comment are
        /// cleared there too.
        /// </summary>
        private async Task ExecuteSaveTourWorkflow(bool tourStopped = false, GPSData gpsData = null)
        {
            try
            {
                AlreadyHandlingTap = true;
                
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                await _task.Delay(500);

                
                if (TourLocations == null || !TourLocations.Any())
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("ThisAuditHasNoLocationsDefined"), null);
                    return;
                }

                var nextTourState = tourStopped ? TourState.Completed : GetNextTourStateId();

                if (gpsData is null)
                {
                    var locationInfo = await _locationProvider.GetLocationAsync(30);
                    if (locationInfo.Item2.IsError)
                    {
                        await _alertService.DisplayAlertForCode((int)AlertMessageCode.LocationInfoNotAvailable);
                        return;
                    }
                    gpsData = locationInfo.Item1;
                }

                // The state change is applied to the tour after the location check above.
                var serviceDeliveryTour = GetUpdatedTourForStateChange(_selectedTour, nextTourState);

                // When a failure reason is set, every still-unvisited location is saved with that
                // reason before the tour itself is saved.
                var notvistedLocations = SelectedFailureReason != null ? GetNotVisitedTourLocations() : null;
                var result = await SaveTourWorkflow(gpsData, serviceDeliveryTour, nextTourState, SelectedFailureReason?.Id, _comments, notvistedLocations);

                // The follow-up work runs only when the save reports no error: the
                // randomised-location cache, the sync flag with a background sync, and the UI
                // update.
                if (!await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail))
                {
                    _randomiseTourService.UpdateCachedTourLocations(nextTourState, TourLocations, _selectedTour);

                    _applicationProperties.SaveProperty("MustSync", true, true);
                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);

                    UpdateUiForNewTourState();
                }
            }
            catch (Exception ex)
            {
                // Exceptions whose message mentions "rootpage" are not logged, but still produce
                // the error alert below.
                if (!ex.Message.ToLower().Contains("rootpage"))
                {
                    _loggingService.Warn("Exception during ExecuteSaveTourWorkflow : " + ex.Message);
                    _loggingService.Debug("Exception during ExecuteSaveTourWorkflow: " + ex.StackTrace);
                }

                OperationDetail operationDetail = new OperationDetail(988, ex, "");
                await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
            }
            finally
            {
                AlreadyHandlingTap = false;
                // Clearing through the property setter triggers no navigation or save, because the
                // setter acts only on non-null values.
                SelectedFailureReason = null;
                _comments = string.Empty;
                _activityIndicatorService.ShowLoading(false);
                this._updateTourListPageUi = true;
            }
        }

        /// <summary>
        /// A Completed or Paused tour leaves the page with a "GoBack" parameter. A Started or
        /// Resumed tour stays and refreshes its UI.
        /// </summary>
        private async void UpdateUiForNewTourState()
        {
            
            if (_selectedTour.StateId == (int)TourState.Completed || _selectedTour.StateId == (int)TourState.Paused)
            {
                var navigationParams = new NavigationParameters() { { "GoBack", true } };
                await _navigationService.GoBackAsync(navigationParams);
            }
            else
            {
                RefreshUI();
            }
        }

        /// <summary>
        /// With a failure reason, the unvisited locations are saved first with the reason and
        /// comments, with tag info and tag type checks turned off. If that fails, its result is
        /// returned and the tour is not saved. The tour save itself is synchronous.
        /// </summary>
        private async Task<OperationResult> SaveTourWorkflow(GPSData gpsData, ServiceDelivery_Tour serviceDeliveryTour, TourState tourState, int? failureReasonId, string comments, IList<TourLocation> notvistedLocations)
        {
            OperationResult result;
            if (failureReasonId != null)
            {
                result = await this._saveTourLocationWorkFlow.Execute(gpsData, notvistedLocations, checkTagInfo: false, comments, checkTagType: false, failureReasonId).ConfigureAwait(true);
                if (result.OperationDetail.IsError)
                {
                    return result;
                }
            }
            result = _saveTourWorkflow.Execute(gpsData, serviceDeliveryTour, tourState);
            return result;
        }

        public DelegateCommand ScanNfcCommand => _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(ScanNfc));

        /// <summary>
        /// Does nothing on platforms other than iOS. The "UsingNFCScanner" property is stored
        /// before the scan starts. Tags read by the scan arrive through the NewTag event, which
        /// OnNavigatedTo wired to HandleNFCTag.
        /// </summary>
        private void ScanNfc()
        {
            // For now only applying this logic for iOS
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
                catch (InvalidOperationException ioEx)
                {
                    _loggingService.Trace("ScanNfc device do not have NFC functionality" + ioEx.Message);
                    _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"), 6000);
                }
            }
        }
    }
}
