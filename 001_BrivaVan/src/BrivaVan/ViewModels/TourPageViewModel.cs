/*
 * Runs the page for a single tour. It loads the tour's locations, draws a donut chart of progress,
 * and moves the tour through the not started, started, paused, resumed and completed states. Prism
 * navigation hands the tour over in OnNavigatingTo, and ReloadTourPage and RefreshUI then rebuild
 * the locations and every button, icon and chart property from _selectedTour and TourLocations.
 * Location taps, QR codes (received through MessagingCenter) and NFC tags (received through the
 * NewTag event) go to HandleNewTag or the navigation helpers. Play, pause and stop all go through
 * ExecuteSaveTourWorkflow, which gets a GPS fix, saves, starts a background sync and then either
 * refreshes the page or navigates back. The AlreadyHandlingTap flag is shared by these paths and
 * disables the commands that observe it while one action runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microcharts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Polly;
using SkiaSharp;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Wrapper;
using Xamarin.Forms;
using TourLocation = BrivaVan.Models.Sync.TourLocation;
using BrivaVan.Data;
using Prism.Unity;
using TourState = BrivaVan.Settings.TourState;
using Unity;
using Plugin.Permissions.Abstractions;
using Entry = Microcharts.Entry;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Implements INavigationAware, so Prism calls OnNavigatingTo before the page appears,
    /// OnNavigatedTo after it appears or is returned to, and OnNavigatedFrom when it is left. The
    /// NFC event subscription is added and removed across that last pair.
    /// </summary>
    public class TourPageViewModel : BindableBase, INavigationAware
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

        /// <summary>
        /// Tour shown by the page. It is assigned only from the "tour" navigation parameter, and
        /// GetUpdatedTourForStateChange overwrites its StateId and dates in place during a save.
        /// </summary>
        private Tour _selectedTour;
        /// <summary>
        /// Comment returned from CommentsPage under the "comment" key. It is passed to the location
        /// save and reset to empty after every save attempt.
        /// </summary>
        private string _comments;
        /// <summary>
        /// Sent back to the previous page as "UpdateAuditTourListPageUI" in OnNavigatedFrom. It is
        /// reset when a tour arrives and set after any save attempt, whether or not the save
        /// succeeded.
        /// </summary>
        private bool _updateTourListPageUi = false;

        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ISaveTourLocationWorkFlow _saveTourLocationWorkFlow;
        private readonly ILoggingService _loggingService;
        private readonly IVersionedClassNameProvider _versionedClassNameProvider;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly ITask _task;
        private readonly IRandomiseTourService _randomiseTourService;
        private readonly IMediaService _mediaService;

        private DelegateCommand _backButtonCommand;
        private bool _alreadyHandlingTap;

        /// <summary>
        /// Created on first use. ObservesProperty re-evaluates CanExecute whenever
        /// AlreadyHandlingTap raises PropertyChanged, so the button is disabled while another
        /// action holds the flag.
        /// </summary>
        public DelegateCommand BackButtonCommand
        {
            get
            {
                return _backButtonCommand ?? (_backButtonCommand = new DelegateCommand(
                           BackButtonPress,
                           () => { return !AlreadyHandlingTap; }).ObservesProperty(() => AlreadyHandlingTap)
                );
            }
        }

        private void BackButtonPress()
        {
            AlreadyHandlingTap = true;
            _navigationService.GoBackAsync();
            
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Read from the loaded configuration on every get; no change notification is ever raised
        /// for it.
        /// </summary>
        public string BackgroundContrastColor => _configurationManager.Config.ThemeColours.MainContrast;

        /// <summary>
        /// The attribute makes Unity resolve through this constructor. This constructor creates the
        /// device wrapper itself and takes the NFC scanner and data service from the Xamarin.Forms
        /// DependencyService rather than from the container.
        /// </summary>
        [InjectionConstructor]

        public TourPageViewModel(
            INavigationService navigationService,
            IScannerService scannerService,
            IAlertService alertService,
            ITranslator translator,
            ISaveTourWorkflow saveTourWorkflow,
            IApplicationProperties applicationProperties,
            INetworkManager networkManager,
            IFeatureBaseWorkflow featureBaseWorkflow,
            IActivityIndicatorService activityIndicatorService,
            ILocationProvider locationProvider,
            ISaveTourLocationWorkFlow saveTourLocationWorkFlow,
            ILoggingService loggingService,
            IVersionedClassNameProvider versionedClassNameProvider,
            IConfigurationManager configurationManager,
            ITask task,
            IRandomiseTourService randomiseTourService,
            IMediaService mediaService)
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
            // Failure reasons are loaded once, here, so _dataService must already be assigned at
            // this point. This class does not reload them later.
            FailureReasons = _dataService.GetListOfFailureReasons();
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _loggingService = loggingService;
            _versionedClassNameProvider = versionedClassNameProvider;
            _task = task;
            _randomiseTourService = randomiseTourService;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Alternative constructor that receives every dependency as a parameter, including the NFC
        /// scanner, the data service and the device wrapper. It fills the same fields in the same
        /// way.
        /// </summary>
        public TourPageViewModel(
            INavigationService navigationService,
            IScannerService scannerService,
            IAlertService alertService,
            ITranslator translator,
            ISaveTourWorkflow saveTourWorkflow,
            IApplicationProperties applicationProperties,
            INetworkManager networkManager,
            IFeatureBaseWorkflow featureBaseWorkflow,
            IActivityIndicatorService activityIndicatorService,
            ILocationProvider locationProvider,
            ISaveTourLocationWorkFlow saveTourLocationWorkFlow,
            ILoggingService loggingService,
            IVersionedClassNameProvider versionedClassNameProvider,
            INfcScannerService nfcScannerService,
            IDataService dataService,
            IXamarinFormsDeviceWrapper xamarinFormsDevice,
            IConfigurationManager configurationManager,
            ITask task,
            IRandomiseTourService randomiseTourService,
            IMediaService mediaService
           )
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
            FailureReasons = _dataService.GetListOfFailureReasons();
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _loggingService = loggingService;
            _versionedClassNameProvider = versionedClassNameProvider;
            _device = xamarinFormsDevice;
            _task = task;
            _randomiseTourService = randomiseTourService;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Shown in the middle of the chart as visited/total, for example "2/5"; it is set by
        /// SetTourChart.
        /// </summary>
        private string _chartText = string.Empty;

        public string ChartText
        {
            get { return _chartText; }
            set { SetProperty(ref _chartText, value); }
        }

        /// <summary>
        /// Private, but it still raises PropertyChanged, so the back, location-tap and start/pause
        /// commands re-query CanExecute. While it is true, those commands are disabled.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        /// <summary>
        /// Set from the tour state in SetTourChart; the chart stays hidden until a tour with
        /// StateId above zero is loaded.
        /// </summary>
        private bool _chartVisibility = false;

        public bool ChartVisibility
        {
            get { return _chartVisibility; }
            set { SetProperty(ref _chartVisibility, value); }
        }

        private Chart _tourChart;

        public Chart TourChart
        {
            get { return _tourChart; }
            set { SetProperty(ref _tourChart, value); }
        }

        /// <summary>
        /// Replaced as a whole by ReloadTourPage. SetTourLocationsAccessibility changes the
        /// IsAccessible flags of its entries in place.
        /// </summary>
        private IList<TourLocation> _tourLocations;

        public IList<TourLocation> TourLocations
        {
            get { return _tourLocations; }
            set { SetProperty(ref _tourLocations, value); }
        }

        /// <summary>
        /// Bound list selection. The location and notes taps read it, and a successful touch-and-go
        /// scan sets it to the scanned location.
        /// </summary>
        private TourLocation _selectedTourLocation;

        public TourLocation SelectedTourLocation
        {
            get { return _selectedTourLocation; }
            set { SetProperty(ref _selectedTourLocation, value); }
        }

        /// <summary>
        /// Starts with the play icon; SetPlayPauseIcon switches it to the pause icon while the tour
        /// runs.
        /// </summary>
        private string _playPauseIcon = "icon-play4";

        public string PlayPauseIcon
        {
            get { return _playPauseIcon; }
            set { SetProperty(ref _playPauseIcon, value); }
        }

        /// <summary>
        /// Set true in OnNavigatedFrom and back to false when OnNavigatedTo finishes or leaves
        /// early after a missing comment.
        /// </summary>
        private bool _isNavigating = false;

        public bool IsNavigating
        {
            get { return _isNavigating; }
            set { SetProperty(ref _isNavigating, value); }
        }

        private bool _qrButtonVisibility;

        public bool QrButtonVisibility
        {
            get { return _qrButtonVisibility; }
            set { SetProperty(ref _qrButtonVisibility, value); }
        }

        /// <summary>
        /// False until SetQrAndNfcButtonVisibility evaluates it, which happens only on iOS.
        /// </summary>
        private bool _nfcButtonVisibility;
        public bool NfcButtonVisibility
        {
            get { return _nfcButtonVisibility; }
            set { SetProperty(ref _nfcButtonVisibility, value); }
        }

        /// <summary>
        /// Starts visible; the first RefreshUI hides it when the tour has no notes.
        /// </summary>
        private bool _notesButtonVisibility = true;

        public bool NotesButtonVisibility
        {
            get { return _notesButtonVisibility; }
            set { SetProperty(ref _notesButtonVisibility, value); }
        }

        private bool _stopButtonVisibility = true;

        public bool StopButtonVisibility
        {
            get { return _stopButtonVisibility; }
            set { SetProperty(ref _stopButtonVisibility, value); }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Half opacity until the tour is started or resumed; see SetTourLocationsListOpacity.
        /// </summary>
        private double _tourLocationsListOpacity = 0.5;

        public double TourLocationsListOpacity
        {
            get { return _tourLocationsListOpacity; }
            set { SetProperty(ref _tourLocationsListOpacity, value); }
        }

        private bool _incidentButtonVisibility;

        public bool IncidentButtonVisibility
        {
            get { return _incidentButtonVisibility; }
            set { SetProperty(ref _incidentButtonVisibility, value); }
        }

        private DelegateCommand<ItemTappedEventArgs> _scanQrCommand;

        /// <summary>
        /// Has no CanExecute, so it is not blocked by AlreadyHandlingTap; ScanQR sets the flag
        /// itself.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> ScanQrCommand =>
            _scanQrCommand ?? (_scanQrCommand = new DelegateCommand<ItemTappedEventArgs>(ScanQR));

        /// <summary>
        /// Asks for camera permission. If it is granted, the method waits for the scanner and then
        /// subscribes for the scanned code; otherwise it shows the permission alert. The finally
        /// block releases the tap flag on both paths, and also when the permission request or the
        /// scan throws.
        /// </summary>
        private async void ScanQR(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;

                var permissionGranted = await _mediaService.GetCameraPermission();

                if (permissionGranted)
                {
                    await _scannerService.Scan();

                    NavigateToTourLocationByQr();
                    return;
                }

                await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"));
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        private void NavigateToTourLocationByQr()
        {
            // Subscribes to the next string message named "tagCode". The handler unsubscribes
            // first, so only one message is handled per subscription. It passes a null sender,
            // which makes HandleNewTag match the code against QR tags rather than NFC tags.
            MessagingCenter.Subscribe<string>(this, "tagCode",
                async (qRtagCode) =>
                {
                    MessagingCenter.Unsubscribe<string>(this, "tagCode");
                    await HandleNewTag(null, qRtagCode);
                });
        }

        private DelegateCommand<ItemTappedEventArgs> _locationTappedCommand;

        public DelegateCommand<ItemTappedEventArgs> LocationTappedCommand =>
            _locationTappedCommand ??
            (_locationTappedCommand = new DelegateCommand<ItemTappedEventArgs>(
                 LocationTapped,
                 (x) => { return !AlreadyHandlingTap; }
             ).ObservesProperty(() => AlreadyHandlingTap));

        private DelegateCommand<ItemTappedEventArgs> _navigateToNotesCommand;

        /// <summary>
        /// Has no CanExecute, so the notes button stays usable while AlreadyHandlingTap is set.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> NavigateToNotesCommand =>
            _navigateToNotesCommand ?? (_navigateToNotesCommand = new DelegateCommand<ItemTappedEventArgs>(NotesTapped));

        /// <summary>
        /// True only when the location exists and its notes contain at least one character that is
        /// not whitespace.
        /// </summary>
        private bool LocationNotesAvailable(TourLocation tourLocation)
        {
            return tourLocation?.Notes != null && tourLocation?.Notes.Trim().Length > 0;
        }

        private bool TourDefinitionLocationsAvailable(TourLocation tourLocation)
        {
            return tourLocation?.TourDefinitionLocationNotes != null &&
                   tourLocation?.TourDefinitionLocationNotes.Trim().Length > 0;
        }

        private async void NotesTapped(ItemTappedEventArgs obj)
        {
            await NavigateToNotes(SelectedTourLocation);
        }

        /// <summary>
        /// Collects up to three note sections: tour notes, location notes and tour definition
        /// location notes. Each section is added only when it has text that is not whitespace, and
        /// the sections go to NotesPage under "noteInfo". Because "noteInfo" is always added, the
        /// key count is at least one, so NotesPage opens even with an empty dictionary.
        /// </summary>
        private async Task NavigateToNotes(TourLocation tourLocation)
        {
            // Comparing with true turns the null produced by a missing tour or location into
            // false.
            var tourNotesAvailable = _selectedTour?.Notes.IsNotEmptyOrNullOrWhiteSpace() == true;
            var locationNotesAvailable = tourLocation?.Notes.IsNotEmptyOrNullOrWhiteSpace() == true;
            var tourDefLocationNotesAvailable = tourLocation?.TourDefinitionLocationNotes.IsNotEmptyOrNullOrWhiteSpace() == true;

            var parameters = new NavigationParameters();
            var noteInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();

            if (tourNotesAvailable)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, _selectedTour.Notes);
            if (locationNotesAvailable)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_TWO, tourLocation.Notes);
            if (tourDefLocationNotesAvailable)
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_THREE, tourLocation.TourDefinitionLocationNotes);

            parameters.Add("noteInfo", noteInfo);

            if (parameters.Keys?.Count() > 0)
                await _navigationService.NavigateAsync("NotesPage", parameters);
        }

        /// <summary>
        /// Uses the bound SelectedTourLocation rather than the event argument, and holds the tap
        /// flag for the whole navigation.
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
        /// Opens the location page only while the tour is Started or Resumed and the location is
        /// flexible (IsFlexibleTour == 1) or marked accessible by SetTourLocationsAccessibility. In
        /// every other case, such as a paused tour or a locked location, the notes page opens
        /// instead.
        /// </summary>
        private async Task NavigateToTourLocationsOrNotes(TourLocation tourLocation, string scannedCode = null)
        {
            if (_selectedTour.StateId == (int)TourState.Started || _selectedTour.StateId == (int)TourState.Resumed)
            {
                if (tourLocation.IsFlexibleTour == 1 || tourLocation.IsAccessible)
                {
                    await NavigateToTourLocationPage(tourLocation, scannedCode);
                    return;
                }
            }

            await NavigateToNotes(tourLocation);
        }

        private async Task NavigateToTourLocationPage(TourLocation tourLocation, string scannedCode)
        {
            // TourTouchAndGo is true only when a code was scanned and the tour is touch-and-go. A
            // plain list tap passes null, which gives false.
            bool scannedFromTag = (scannedCode == null) ? false : _selectedTour.IsTouchAndGoTour;

            var parameters = new NavigationParameters
            {
                { "TourLocation", tourLocation },
                { "TourTouchAndGo", scannedFromTag },
                { "ScannedCode", scannedCode },
            };

            //Add tour notes to the loation page navigation parameters
            if (_selectedTour?.Notes.IsNotEmptyOrNullOrWhiteSpace() == true)
            {
                var noteInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();
                noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, _selectedTour.Notes);
                parameters.Add("noteInfo", noteInfo);
            }

            // The stored backend version selects the versioned page class name. The stored value
            // must be a string, or the cast throws.
            var backEndVersion = (string)_applicationProperties.GetValueForKey("BackendVersion");
            var className =
                _versionedClassNameProvider.GetVersionedClassName("TourLocationPage", "BrivaVan.Views",
                    backEndVersion);

            await _navigationService.NavigateAsync(className, parameters);
        }

        private DelegateCommand<ItemTappedEventArgs> _startOrPauseTourCommand;

        /// <summary>
        /// Disabled while AlreadyHandlingTap is true, which ExecuteSaveTourWorkflow sets for the
        /// whole save.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> StartOrPauseTourCommand =>
            _startOrPauseTourCommand ??
            (_startOrPauseTourCommand = new DelegateCommand<ItemTappedEventArgs>(
                 StartOrPauseTour,
                 (x) => { return !AlreadyHandlingTap; }
             ).ObservesProperty(() => AlreadyHandlingTap));

        // User selects next state in the tour
        private async void StartOrPauseTour(ItemTappedEventArgs obj)
        {
            await ExecuteSaveTourWorkflow();
        }

        /// <summary>
        /// Maps the current state to the state a play/pause tap moves to. Started or Resumed go to
        /// Paused, Paused goes to Resumed, and any other state, such as NotStarted, goes to
        /// Started. A stop does not use this method: ExecuteSaveTourWorkflow picks Completed
        /// directly.
        /// </summary>
        private TourState GetNextTourStateId()
        {
            var nextTourState = TourState.Started;

            switch (_selectedTour.StateId)
            {
                case (int)TourState.Started:
                case (int)TourState.Resumed:
                    nextTourState = TourState.Paused;
                    break;
                case (int)TourState.Paused:
                    nextTourState = TourState.Resumed;
                    break;
                default:
                    nextTourState = TourState.Started;
                    break;
            }

            return nextTourState;
        }

        private IList<TourLocationFailureReasons> _failureReasons;
        /// <summary>
        /// Loaded once from the data service in the constructor.
        /// </summary>
        public IList<TourLocationFailureReasons> FailureReasons
        {
            get => _failureReasons;
            set => SetProperty(ref _failureReasons, value);
        }

        private TourLocationFailureReasons _selectedFailureReason;

        public TourLocationFailureReasons SelectedFailureReason
        {
            get => _selectedFailureReason;
            set
            {
                // This is set in 2 places, when the passed in failure reason has mandatory comments and
                // when the pickerFailureReasons selected index changes. No further action is taken when
                // the value is set to null by the service
                SetProperty(ref _selectedFailureReason, value);
                // For a non-null reason with the Comments flag set, CommentsPage opens, and the
                // save waits for the comment to come back through OnNavigatedTo. Any other
                // non-null reason saves the tour as stopped straight away with this reason.
                // ExecuteSaveTourWorkflow sets the property back to null in its finally block, and
                // this check turns that into a no-op.
                if (_selectedFailureReason != null)
                {
                    if (FailureReasonRequiresComment(_selectedFailureReason))
                    {
                        NavigateToCommentsPage();
                    }
                    else
                    {
                        ExecuteSaveTourWorkflow(true);
                    }
                }
            }
        }

        private async void NavigateToCommentsPage()
        {
            await _navigationService.NavigateAsync("CommentsPage");
        }

        /// <summary>
        /// True when at least one location has a null Visited value.
        /// </summary>
        private bool NotAllTourLocationsVisited()
        {
            return TourLocations.Count(tourLocation => tourLocation.Visited == null) > 0;
        }

        /// <summary>
        /// Returns null when TourLocations is null. Otherwise it returns the non-null locations
        /// whose Visited has no value, so an empty list means every location has a Visited value.
        /// </summary>
        private IList<TourLocation> GetNotVisitedTourLocations()
        {
            return TourLocations?.Where(tourLocation => tourLocation != null && tourLocation.Visited == null).ToList();
        }

        private bool FailureReasonRequiresComment(TourLocationFailureReasons selectedFailureReason)
        {
            return (selectedFailureReason != null) && selectedFailureReason.Comments;
        }

        /// <summary>
        /// The QR button shows only while the tour is Started or Resumed and at least one unvisited
        /// location has a QR tag. The NFC button is evaluated only on iOS, and it also needs the
        /// scanner to report itself available. On other platforms the NFC button keeps its current
        /// value.
        /// </summary>
        private void SetQrAndNfcButtonVisibility()
        {
            QrButtonVisibility = (_selectedTour?.StateId == (int)TourState.Started ||
                                  _selectedTour?.StateId == (int)TourState.Resumed)
                ? TourLocationsHasQRcode()
                : false;

            if (_device.RuntimePlatform == _device.iOS)
            {
                NfcButtonVisibility = (_selectedTour?.StateId == (int)TourState.Started ||
                                       _selectedTour?.StateId == (int)TourState.Resumed) &&
                                      _nfcScannerService.IsAvailable
                    ? TourLocationHasNFCCode()
                    : false;
            }
        }

        /// <summary>
        /// Counts as NFC-ready when any non-null location has no Visited value and has an NFC tag
        /// type; a null list gives false. TourLocationsHasQRcode below applies the same rule for
        /// QR.
        /// </summary>
        private bool TourLocationHasNFCCode()
        {
            if (TourLocations != null)
            {
                return TourLocations.Where(t =>
                    t != null && !t.Visited.HasValue && t.TagTypeId.HasValue &&
                    t.TagTypeId == (int)TagType.NFC).Any();
            }

            return false;
        }

        private bool TourLocationsHasQRcode()
        {
            if (TourLocations != null)
            {
                return TourLocations.Where(t =>
                    t != null && !t.Visited.HasValue && t.TagTypeId.HasValue &&
                    t.TagTypeId == (int)TagType.QR).Any();
            }

            return false;
        }

        private DelegateCommand _navigateToIncidentCommand;

        public DelegateCommand NavigateToIncidentCommand =>
            _navigateToIncidentCommand ?? (_navigateToIncidentCommand = new DelegateCommand(NavigateToIncidentListPage));

        /// <summary>
        /// Opens the incident list for this tour, with a flag showing it was opened from the tour
        /// page. A cancelled navigation is logged and reported to the user, and the tap flag is
        /// released in finally.
        /// </summary>
        private async void NavigateToIncidentListPage()
        {
            try
            {
                AlreadyHandlingTap = true;

                var parameters = new NavigationParameters
                {
                    { "NavigateFromTour", true },
                    { "TourId", _selectedTour.Id }
                };

                await _navigationService.NavigateAsync("IncidentsListPage", parameters);
            }
            catch (OperationCanceledException error)
            {
                _loggingService?.Warn("NavigateToIncidentListPage=>: " + error.Message);
                _loggingService?.Debug("NavigateToIncidentListPage=>: " + error.StackTrace);
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"));
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Builds a donut chart with one segment of weight 1 per location, coloured from that
        /// location's Color string, and sets ChartText to matched/total. Example: five locations,
        /// two of them with Color "#22B80E", give ChartText "2/5", five segments of value 1 and
        /// MaxValue 5. The chart is visible only when the tour's StateId is above zero, and a null
        /// tour compares false.
        /// </summary>
        private void SetTourChart()
        {
            ChartVisibility = _selectedTour?.StateId > 0;

            var entries = new List<Entry>();
            int visitedSiteEntries = 0;

            if (TourLocations != null)
            {
                // Order by visited first, ensures the chart builds correct segments
                foreach (var tourLocation in TourLocations.OrderByDescending(t => t.Visited).ToList())
                {
                    switch (tourLocation.Color)
                    {
                        case "#22B80E":
                            visitedSiteEntries += 1;
                            break;
                    }

                    entries.Add(new Entry(1)
                    {
                        Color = SKColor.Parse(tourLocation.Color)
                    });
                }

                ChartText = String.Format("{0}/{1}", visitedSiteEntries, TourLocations.Count);

                TourChart = new DonutChart
                {
                    Entries = entries,
                    BackgroundColor = SKColors.Transparent,
                    HoleRadius = 0.5f,
                    MaxValue = TourLocations.Count,
                    LabelTextSize = 25f,
                };
            }
        }

        /// <summary>
        /// Shows the notes button only when the tour notes have text that is not whitespace.
        /// </summary>
        private void SetTourNotesButtonVisibility()
        {
            NotesButtonVisibility = _selectedTour?.Notes.IsNotEmptyOrNullOrWhiteSpace() == true;
        }

        /// <summary>
        /// The stop button is shown for Started, Paused and Resumed, and hidden for NotStarted,
        /// Completed or a missing tour.
        /// </summary>
        private void SetStopButtonVisibility()
        {
            StopButtonVisibility = _selectedTour?.StateId == (int)TourState.Started ||
                                   _selectedTour?.StateId == (int)TourState.Paused ||
                                   _selectedTour?.StateId == (int)TourState.Resumed;
        }

        /// <summary>
        /// Does nothing while no tour is selected. Started and Resumed show the pause icon; every
        /// other state shows the play icon.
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
                    case (int)TourState.NotStarted:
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
        /// Full opacity only while the tour is Started or Resumed; all other states dim the list to
        /// half.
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
        /// Flexible tours unlock every location. Otherwise a location is unlocked when its Order is
        /// 0 or when the location with the next lower Order has a Visited value. Example: Orders 0,
        /// 1 and 2 with only 0 visited mark 0 and 1 accessible and leave 2 unchanged. The method
        /// only ever sets IsAccessible to true, so once a location is unlocked it stays unlocked.
        /// </summary>
        private void SetTourLocationsAccessibility()
        {
            if (TourLocations == null)
            {
                return;
            }

            if (_selectedTour.FlexibleTour)
            {
                foreach (TourLocation l in TourLocations)
                {
                    l.IsAccessible = true;
                }
            }
            else
            {
                foreach (TourLocation tourLocation in TourLocations)
                {
                    // Order 0 counts as the first location and needs no predecessor.
                    if (tourLocation.Order != 0)
                    {
                        // Check if the prefious tour location has been Visited. If it has set tour location as accessible
                        var currentLocation = TourLocations.FirstOrDefault(t => t.Order == (tourLocation.Order - 1));
                        // A missing predecessor (no location with Order minus one) counts as not
                        // visited, so this location is skipped.
                        if (!(currentLocation?.Visited != null))
                            continue;
                    }

                    // The first location or a location whose previous location has been Visited is marked as accessible
                    tourLocation.IsAccessible = true;
                }
            }
        }

        /// <summary>
        /// Recomputes every derived UI property from _selectedTour and TourLocations, and does
        /// nothing until a tour has been received. Accessibility is set here, before any later tap
        /// or scan reads IsAccessible.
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

        /// <summary>
        /// Shows the incident button when the data service has at least one incident for this
        /// tour's id.
        /// </summary>
        private void SetTourIncidents()
        {
            IncidentButtonVisibility = _dataService.GetTourIncidents(_selectedTour.Id).Count > 0;
        }

        /// <summary>
        /// Called when the page first appears and when the user returns from pages such as
        /// CommentsPage or the location page. It re-enables taps and re-subscribes to the NFC tags
        /// removed in OnNavigatedFrom. It then either finishes the stop-with-comment flow or
        /// reloads the page and checks for auto completion.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;

            _nfcScannerService.NewTag += HandleNFCTag;

            // Here when the user has navigated back to the page from the comments page,
            // or the page has navigated back from another
            if (parameters.ContainsKey("comment"))
            {
                _comments = (string)parameters["comment"];

                // An empty or whitespace comment cancels the stop: the reason is cleared and the
                // user is told a comment is required. A null comment compares false here and goes
                // on to the save.
                if (_comments?.Trim().Length < 1)
                {
                    SelectedFailureReason = null;

                    await _alertService.DisplayAlertWithTitle(
                        _translator.GetValue("FailureReasonRequiresComment"));

                    IsNavigating = false;
                    return;
                }

                // SelectedFailureReason still holds the reason chosen before CommentsPage opened,
                // so the save records that reason with this comment.
                await ExecuteSaveTourWorkflow(true);
            }
            else
            {
                if (parameters.ContainsKey("UpdateTourPageUI") && parameters.GetValue<bool>("UpdateTourPageUI"))
                {
                    ReloadTourPage();
                }

                //Stop has been hit without failure reason
                if (parameters.ContainsKey("GpsData"))
                {
                    // The GPS fix passed back is reused if no unvisited location remains and the
                    // tour is completed.
                    await AutoCompleteTourWorkflow(parameters.GetValue<GPSData>("GpsData"));
                }
            }

            IsNavigating = false;

            _activityIndicatorService.ShowLoading(false);
        }

        /// <summary>
        /// When no location is left unvisited, the tour is saved as Completed, reusing the given
        /// GPS fix or fetching a new one. Otherwise only MustSync is stored and a background sync
        /// is started, the same pair of calls that follows a successful tour save.
        /// </summary>
        private async Task AutoCompleteTourWorkflow(GPSData savedTourLocationsGpsData)
        {
            var tourLocations = GetNotVisitedTourLocations();

            // All tour locations have been saved, so auto stop the tour
            if (tourLocations == null || !tourLocations.Any())
            {
                if (savedTourLocationsGpsData == null)
                {
                    (savedTourLocationsGpsData, _) = await _locationProvider.GetLocationAsync(30);
                }
                await ExecuteSaveTourWorkflow(true, savedTourLocationsGpsData);
            }
            else
            {
                _applicationProperties.SaveProperty("MustSync", true, true);
                _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true);
            }
        }

        /// <summary>
        /// Sets the title and reloads the locations from the data service using the tour id as a
        /// string, the site id and the tour definition id. If the tour asks for it and at least one
        /// location came back, the randomise service reorders them. Non-flexible tours get a toast
        /// saying the locations must be done in order. RefreshUI runs even without a tour; in that
        /// case it does nothing.
        /// </summary>
        private void ReloadTourPage()
        {
            if (_selectedTour != null)
            {
                Title = _selectedTour.Name;
                var tourLocations = _dataService.GetSiteLocations(_selectedTour.Id.ToString(), _selectedTour.SiteId,
                    _selectedTour.TourDefinitionId);

                TourLocations = 
                    (_selectedTour.RandomiseTour && tourLocations != null && tourLocations.Any()) ?
                    _randomiseTourService.RandomiseLocationsWorkflow(tourLocations, _selectedTour) :
                    tourLocations;

                if (!_selectedTour.FlexibleTour)
                {
                    _alertService.DisplayToast(_translator.GetValue("CompleteInOrder"));
                }
            }

            RefreshUI();
        }

        /// <summary>
        /// Blocks taps and shows the loading indicator while the next page opens. It removes the
        /// NFC handler, so this page does not handle tags while another page is in front, and tells
        /// the next page whether the tour list should refresh.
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
        /// A "tour" key with a null value keeps the previously selected tour but still reloads the
        /// page. The update flag is reset because no save has happened yet for this visit.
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

                _updateTourListPageUi = false;
            }
        }

        /// <summary>
        /// Handler for the NewTag event. The sender is the NFC service, which makes HandleNewTag
        /// match NFC tags rather than QR tags. It waits briefly through _task.Delay under the
        /// loading indicator before handling the tag.
        /// </summary>
        private async void HandleNFCTag(object sender, BrivaVan.Models.NfcTag nfcTag)
        {
            _activityIndicatorService.ShowLoading(true);

            await _task.Delay(500);
            await HandleNewTag(sender, nfcTag.scannedCode);

            _activityIndicatorService.ShowLoading(false);
        }

        /// <summary>
        /// Rejects scans while the tour is NotStarted, Paused or Completed. Otherwise it finds the
        /// location for the code: touch-and-go tours save the visit on the spot, and other tours
        /// open the location page or the notes page. Any code that matches nothing produces the
        /// invalid-code alert.
        /// </summary>
        private async Task HandleNewTag(object sender, string scannedCode)
        {
            if (_selectedTour.StateId == (int)TourState.NotStarted ||
                _selectedTour.StateId == (int)TourState.Paused ||
                _selectedTour.StateId == (int)TourState.Completed)
            {
                _alertService.DisplayToast(_translator.GetValue("StartTheTour"));
            }
            else
            {
                if (!string.IsNullOrEmpty(scannedCode))
                {
                    // QR codes arrive with a null sender, so they are matched against QR tags.
                    var isNFC = sender != null && sender is INfcScannerService;

                    var location = FindLocationForScannedTag(scannedCode, isNFC);

                    if (location != null)
                    {
                        if (_selectedTour.IsTouchAndGoTour)
                        {
                            // A touch-and-go scan saves the visit only for a location that is not
                            // yet visited (Visited null or false), is accessible and has no
                            // failure reason. After that it reloads the page, checks whether the
                            // tour can complete itself, and selects the location.
                            if (location.Visited == null || location.Visited == false)
                            {
                                if (location.IsAccessible && !location.FailureReasonId.HasValue)
                                {
                                    await DoTouchAndGo(location);

                                    ReloadTourPage();

                                    // Passing null makes AutoCompleteTourWorkflow fetch a fresh
                                    // fix if it completes the tour.
                                    await AutoCompleteTourWorkflow(null);

                                    SelectedTourLocation = location;

                                    return;
                                }
                            }

                            // Reached for visited, failed or locked locations. Locked ones report
                            // "not accessible"; the rest report "already visited".
                            if (!location.IsAccessible)
                            {
                                _alertService.DisplayToast(location.Name + " " + _translator.GetValue("NotAccessible"));
                            }
                            else
                            {
                                _alertService.DisplayToast(location.Name + " " + _translator.GetValue("TourLocationVisited"));
                            }
                        }
                        else
                        {
                            await NavigateToTourLocationsOrNotes(location, scannedCode);
                        }

                        return;
                    }
                }

                // Reached for an empty code, or for a code that matches no location of the scanned
                // tag type.
                _alertService.DisplayInvalidScannedCode();
            }
        }

        /// <summary>
        /// Gets a GPS fix and stops with a GPS alert if that fails. Otherwise it saves a visit log
        /// for the location, marked as tag-visited, with the fixed comment. On success, a location
        /// with ForceNotes and tour definition notes shows those notes in an alert. The finally
        /// block hides the loading indicator and releases the tap flag, including after the GPS
        /// early return.
        /// </summary>
        private async Task DoTouchAndGo(TourLocation location)
        {
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

            try
            {
                var (gpsData, gpsOperationDetail) = await _locationProvider.GetLocationAsync(30);

                if (gpsOperationDetail.IsError)
                {
                    await _alertService.DisplayAlertForCode((int)error_codes_enum.GPS_ERROR);
                    return;
                }

                // Held here so the location reason UI mandatory rules remain intact
                const string comments = "TourTouchAndGo";  // FYI: hard coded server value

                // ConfigureAwait(true) keeps the continuation on the captured context, so the
                // alerts that follow run there.
                var result = await _saveTourLocationWorkFlow
                    .LocationLogSaveWorkFlow(gpsData: gpsData, tourLocation: location, tagVisited: true, comments: comments)
                    .ConfigureAwait(true);

                if (!await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail))
                {
                    if (!result.OperationDetail.IsError)
                    {
                        // Display a popup if the tour location has force notes
                        if (location?.ForceNotes == true && !string.IsNullOrEmpty(location?.TourDefinitionLocationNotes))
                        {
                            await _alertService.DisplayAlertWithTitle(location.TourDefinitionLocationNotes, _translator.GetValue("Notes"));
                        }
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
        /// Returns the first location whose tag type matches the scanner (NFC or QR) and whose
        /// TagCode equals the scanned code, using case-sensitive ordinal string comparison. With
        /// duplicate codes, the earliest in list order wins. The non-flexible branch also excludes
        /// empty tag codes and re-checks the match before returning it. Accessibility and visit
        /// state are left to the callers.
        /// </summary>
        private TourLocation FindLocationForScannedTag(string scannedCode, bool isNFC)
        {
            var tagType = isNFC ? TagType.NFC : TagType.QR;

            if (TourLocations != null)
            {
                if(_selectedTour.FlexibleTour)
                {
                    var locationCode = TourLocations.Where(tourLocation =>
                        tourLocation != null && tourLocation.TagCode != null && tourLocation.TagTypeId.HasValue && tourLocation.TagTypeId == (int)tagType &&
                        tourLocation.TagCode.Equals(scannedCode))?.FirstOrDefault();

                    if(locationCode != null)
                    {
                        return locationCode;
                    }
                }
                else
                {
                    var locationCode = TourLocations.Where(tourLocation => tourLocation != null && tourLocation.TagTypeId.HasValue
                        && tourLocation.TagTypeId == (int)tagType && !String.IsNullOrEmpty(tourLocation.TagCode)
                        && tourLocation.TagCode.Equals(scannedCode))?.FirstOrDefault();

                    if (locationCode?.TagTypeId != null && locationCode.TagTypeId == (int)tagType
                                                        && locationCode.TagCode.Equals(scannedCode))
                    {
                        return locationCode;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the new state onto the passed tour. It stamps StartDate when the tour becomes
        /// Started and EndDate when it becomes Completed, using UTC now shifted by the stored
        /// "DateTimeDiffSecs" value; for example, a stored -3.0 gives a time three seconds before
        /// the device clock. That value must be stored as a double for the cast to succeed. The
        /// tour is then copied into the ServiceDelivery_Tour sent to the save workflow.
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

            return new ServiceDelivery_Tour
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
                TourDefinitionPreTime = selectedTour.PreTime,
            };
        }

        /// <summary>
        /// Shared by play, pause, stop and auto completion. It blocks taps, rejects tours without
        /// locations, picks the next state, and gets a GPS fix unless one was passed in. It then
        /// updates the tour, saves it (failing any unvisited locations first when a failure reason
        /// is set), and on success syncs and updates the page.
        /// </summary>
        private async Task ExecuteSaveTourWorkflow(bool tourStopped = false, GPSData gpsData = null)
        {
            try
            {
                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                await _task.Delay(500);

                // Can't play, pause or stop a tour with no locations
                if (TourLocations == null || !TourLocations.Any())
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("ThisTourHasNoLocationsDefined"));
                    return;
                }

                // tourStopped forces Completed; otherwise the play/pause cycle from
                // GetNextTourStateId applies.
                var nextTourState = tourStopped ? TourState.Completed : GetNextTourStateId();

                if (gpsData == null)
                {
                    var (locationData, locationDetail) = await _locationProvider.GetLocationAsync(30);

                    if (locationDetail.IsError)
                    {
                        await _alertService.DisplayAlertForCode((int)error_codes_enum.GPS_ERROR);
                        return;
                    }
                    gpsData = locationData;
                }

                // The new state is written onto _selectedTour here, after the location fix and
                // before the save. A failed save or an exception therefore leaves the cached tour
                // in the new state.
                var serviceDeliveryTour = GetUpdatedTourForStateChange(_selectedTour, nextTourState);

                // Without a failure reason the not visited locations are left unchanged
                var notVistedTourLocations = SelectedFailureReason != null ? GetNotVisitedTourLocations() : null;
                // With a failure reason, the unvisited locations are saved as failed before the
                // tour state; see SaveTourWorkflow.
                var operationResult = await SaveTourWorkflow(gpsData, serviceDeliveryTour, nextTourState,
                    SelectedFailureReason?.Id, _comments, notVistedTourLocations);
                // On success, the cached locations are updated for the new state, MustSync is
                // stored, a background sync starts, and the page then refreshes or navigates back.
                if (!await _alertService.CheckAndDisplayAlertIfError(operationResult.OperationDetail))
                {
                    _randomiseTourService.UpdateCachedTourLocations(nextTourState, TourLocations, _selectedTour);
                    _applicationProperties.SaveProperty("MustSync", true, true);
                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true);
                    UpdateUiForNewTourState();
                }
            }
            catch (Exception error)
            {
                // Exceptions whose message contains "rootpage", in any letter case, are not
                // logged, but every exception still produces the error alert.
                if (!error.Message.ToLower().Contains("rootpage"))
                {
                    _loggingService.Warn("Exception during ExecuteSaveTourWorkflow : " + error.Message);
                    _loggingService.Debug("Exception during ExecuteSaveTourWorkflow: " + error.StackTrace);
                }
                var errorDetail = new OperationDetail((int)error_codes_enum.EXCEPTION_DURING_SAVE_TOUR_LOCATION_WORKFLOW, error, "");
                await _alertService.DisplayAlertUsingErrorInfo(errorDetail);
            }
            finally
            {
                // Runs on every path, including the early returns. Clearing SelectedFailureReason
                // goes through its setter, whose null check makes it a no-op. The update flag
                // makes the tour list refresh once this page is left.
                AlreadyHandlingTap = false;
                SelectedFailureReason = null;
                _comments = string.Empty;
                _activityIndicatorService.ShowLoading(false);
                _updateTourListPageUi = true;
            }
        }

        /// <summary>
        /// Completed and Paused tours leave the page with GoBack set to true; Started or Resumed
        /// tours stay on the page and rebuild the UI.
        /// </summary>
        private async void UpdateUiForNewTourState()
        {
            if (_selectedTour.StateId == (int)TourState.Completed || _selectedTour.StateId == (int)TourState.Paused)
            {
                var parameters = new NavigationParameters
                {
                    { "GoBack", true }
                };
                await _navigationService.GoBackAsync(parameters);
            }
            else
            {
                RefreshUI();
            }
        }

        /// <summary>
        /// With a failure reason, this first saves location logs for the unvisited locations with
        /// that reason and comment. If that save reports an error, its result is returned and the
        /// tour state is not saved. Otherwise the tour save runs synchronously and its result is
        /// returned.
        /// </summary>
        private async Task<OperationResult> SaveTourWorkflow(GPSData gpsData, ServiceDelivery_Tour serviceDeliveryTour,
            TourState tourState, int? failureReasonId, string comments, IList<TourLocation> notvistedLocations)
        {
            OperationResult operationResult;

            if (failureReasonId != null)
            {
                operationResult = await _saveTourLocationWorkFlow.Execute(gpsData, notvistedLocations, false, comments, false, failureReasonId).ConfigureAwait(true);
                if (operationResult.OperationDetail.IsError)
                {
                    return operationResult;
                }
            }

            operationResult = _saveTourWorkflow.Execute(gpsData, serviceDeliveryTour, tourState);

            return operationResult;
        }

        private DelegateCommand _scanNfcCommand;

        public DelegateCommand ScanNfcCommand =>
            _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand(ScanNfc));

        /// <summary>
        /// Acts only on iOS. It stores UsingNFCScanner before starting the scan, and a read tag
        /// comes back through the NewTag event to HandleNFCTag. A cancelled scan is only traced; an
        /// InvalidOperationException is traced and shown as an "NFC not available" toast.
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
                    _loggingService.Trace("ScanNfc device do not have NFC functionality" + ex.Message);
                    _alertService.DisplayToast(_translator.GetValue("NFCNotAvailable"));
                }
            }
        }
    }
}
