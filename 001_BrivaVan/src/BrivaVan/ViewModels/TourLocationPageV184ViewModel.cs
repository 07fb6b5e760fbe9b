/*
 * Backs the page for a single tour location. It takes a TourLocation, plus an optional note,
 * comment, photos and scanned code, from navigation parameters and decides whether the location
 * counts as visited. That decision uses the saved Visited value when there is one. Otherwise it
 * uses a QR or NFC code matching the trimmed TagCode, or it is automatic when no tag scan is
 * required. Visited state drives the failure-reason and button flags. Saving checks the failure
 * reason and comment, gets a GPS fix, runs the save workflow and goes back on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Views;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class TourLocationPageV184ViewModel : BindableBase, INavigationAware
    {
        private readonly IScannerService _scannerService;
        private readonly INfcScannerService _nfcScannerService;
        private TourLocation _tourLocation;
        /// <summary>
        /// Filled only from the NOTE_ONE entry of an incoming "noteInfo" dictionary; it feeds the
        /// notes button and the notes list.
        /// </summary>
        private string TourNotes { get; set; } = string.Empty;
        private readonly ISaveTourLocationWorkFlow _saveTourLocationWorkFlow;
        private readonly IAlertService _alertService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly INavigationService _navigationService;
        private readonly ITranslator _translator;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly ILocationProvider _locationProvider;
        private bool _isVisited;
        private string _comments;
        /// <summary>
        /// True only when the last scanned code matched the location's TagCode; it is sent to the
        /// save workflow as-is.
        /// </summary>
        private bool _tagScanned;
        /// <summary>
        /// Starts with one placeholder entry whose PhotoPath is empty, so the list is never empty;
        /// PhotoCount ignores such entries.
        /// </summary>
        private ObservableCollection<PhotoItem> _photosList;
        /// <summary>
        /// Kept false while OnNavigatedTo restores state, so setting SelectedFailureReason there
        /// does not open the comments page.
        /// </summary>
        private bool _canNavigate;
        private bool _alreadyHandlingTap;
        private int _photoCount;

        public TourLocationPageV184ViewModel(IApplicationProperties applicationProperties, ILocationProvider locationProvider, ISaveTourLocationWorkFlow saveTourLocationWorkFlow, IAlertService alertService, IActivityIndicatorService activityIndicatorService, INavigationService navigationService, ITranslator translator, ILoggingService loggingService, IScannerService scannerService, IConfigurationManager configurationManager)
        {
            _saveTourLocationWorkFlow = saveTourLocationWorkFlow;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;
            _navigationService = navigationService;
            _translator = translator;
            // The data and NFC services are resolved from the Xamarin.Forms DependencyService
            // instead of being passed to the constructor.
            _dataService = DependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _scannerService = scannerService;
            // Failure reasons are loaded once here; OnNavigatedTo looks up the saved reason in
            // this same list.
            FailureReasons = _dataService.GetListOfFailureReasons();
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _photosList = new ObservableCollection<PhotoItem> {new PhotoItem {PhotoPath = string.Empty}};
            _locationProvider = locationProvider;
        }

        /// <summary>
        /// Set to true while saving or after leaving the page, and back to false on arrival.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public int PhotoCount
        {
            get => _photoCount;
            set => SetProperty(ref _photoCount, value);
        }

        private async void OnCommentRequested(object sender, EventArgs e)
        {
            await _navigationService.NavigateAsync("CommentsPage");
        }

        private void HandleNFCTag(object sender, NfcTag nfcTag)
        {
            HandleNewTag(sender, nfcTag.scannedCode);
        }

        private void HandleNewTag(object sender, string scannedCode)
        {
            HandleQRCodeOrTag(scannedCode);
        }

        /// <summary>
        /// A scan is needed only for a location with no saved outcome, a TagTypeId and a non-blank
        /// TagCode; a TagCode of "  " trims to empty, so such a location becomes visited
        /// automatically.
        /// </summary>
        private bool RequiresTagScan()
        {
            return PersistedStateIsNotVisited() && _tourLocation?.TagTypeId != null && !string.IsNullOrEmpty(_tourLocation?.TagCode?.Trim());
        }

        private void HandleQRCodeOrTag(string scannedCode)
        {
           
            try
            {
                 // When no scan is required, scanned codes are ignored and the visited state is
                 // left as it is.
                 if (RequiresTagScan())
                  {
                      // The TagCode is trimmed but the scanned code is not, and the match is exact
                      // and case-sensitive: TagCode " A1 " accepts "A1" but rejects "A1 " or "a1".
                      _tagScanned = !string.IsNullOrWhiteSpace(scannedCode)  && scannedCode.Equals(_tourLocation?.TagCode?.Trim());
                      IsVisited = _tagScanned;
                      // On a mismatch the InvalidCode toast is shown and IsVisited stays false; on
                      // a match the GPS icon turns green.
                      if (!IsVisited && PersistedStateIsNotVisited())
                      {
                          _alertService.DisplayToast(_translator.GetValue("InvalidCode"), 6000);
                      }
                      else
                      {
                          UpdateGpsIconColour(_tagScanned);
                      }
                 }

            }
            catch (Exception e)
            {
                // Any exception during matching resets the page to not visited, with the orange
                // icon.
                _loggingService.Debug($"exception thrown when scanning NFC tag. {e.Message}");
                IsVisited = false;
                GpsIconColor = "#FF4500";
            }
        }

        private bool _notesButtonVisibility = true;

        public bool NotesButtonVisibility
        {
            get => _notesButtonVisibility;
            set => SetProperty(ref _notesButtonVisibility, value);
        }

        /// <summary>
        /// The setter reruns FailureReasonUiUpdates on every assignment, even when the value is
        /// unchanged, so the failure-reason flags always follow IsVisited.
        /// </summary>
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                SetProperty(ref _isVisited, value);
                FailureReasonUiUpdates();
            }
        }

        /// <summary>
        /// Orange means not visited; UpdateGpsIconColour switches between this and green.
        /// </summary>
        private string _gpsIconColor = "#FF4500";

        public string GpsIconColor
        {
            get => _gpsIconColor;
            set => SetProperty(ref _gpsIconColor, value);
        }


        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving the page shows the loading indicator and detaches the NFC handler, so tags
            // read while another page is on top are not handled here; OnNavigatedTo hides the
            // indicator and reattaches the handler.
            AlreadyHandlingTap = true;
            _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
            _nfcScannerService.NewTag -= HandleNFCTag;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            AlreadyHandlingTap = false;
            _activityIndicatorService.ShowLoading(false, null);
            // Cleared first and set again only at the end, so the SelectedFailureReason assignment
            // below does not navigate.
            _canNavigate = false;
            _nfcScannerService.NewTag += HandleNFCTag;
            if (parameters.ContainsKey("TourLocation"))
            {
                // Later steps such as setVisited and PersistedStateIsNotVisited dereference
                // _tourLocation, so a TourLocation must have arrived on this or an earlier
                // navigation.
                _tourLocation = (TourLocation)parameters["TourLocation"];
                Title = _tourLocation.Name;
                _comments = _tourLocation.Comments;
                if (_tourLocation.Visited is false)
                {
                    // First throws InvalidOperationException when no loaded reason has this
                    // FailureReasonId.
                    SelectedFailureReason = FailureReasons.First(f => f.Id == _tourLocation.FailureReasonId);
                }
            }

            if (parameters.ContainsKey("noteInfo"))
            {
                var noteDict = parameters.GetValue<Dictionary<NotesPageViewModel.NoteSection, string>>("noteInfo");
                // If NOTE_ONE is absent, TryGetValue yields null, so TourNotes becomes null and
                // counts as unavailable.
                noteDict.TryGetValue(NotesPageViewModel.NoteSection.NOTE_ONE, out string noteOne);
                TourNotes = noteOne;
            }

            if (parameters.ContainsKey("comment"))
            {
                // A returned comment replaces the one copied from the TourLocation above, because
                // this check runs after it.
                _comments = (string)parameters["comment"];
            }

            if (parameters.ContainsKey("photos"))
            {
                _photosList = (ObservableCollection<PhotoItem>)parameters["photos"];
                // For example, the placeholder plus two taken photos gives three items but a
                // PhotoCount of 2.
                PhotoCount = _photosList.Count(a => !string.IsNullOrEmpty(a.PhotoPath));
            }

            // Visited state is settled before the buttons are set up, and _canNavigate is
            // re-enabled only after both are done.
            setVisited(parameters);

            SetupButtons();
            _canNavigate = true;
        }

        /// <summary>
        /// Three cases apply in order: a saved outcome, a scanned code passed in, or neither.
        /// </summary>
        private void setVisited(INavigationParameters parameters)
        {
            //we are opening a persisted location
            if (_tourLocation.Visited != null)
            {
                // A saved outcome is used directly and also colours the icon, green for visited
                // and orange otherwise.
                IsVisited = _tourLocation.Visited.Value;
                UpdateGpsIconColour(IsVisited);
                return;
            }
            //we are in progress of scanning a location code and leaving this page completely for the scanning of the qr code 
            if (parameters.ContainsKey("ScannedCode") && !string.IsNullOrWhiteSpace(parameters.GetValue<string>("ScannedCode")))
            {
                // This path returns right after matching, so if no scan is required the earlier
                // IsVisited value stays in place.
                HandleQRCodeOrTag(parameters.GetValue<string>("ScannedCode"));
                return;
            } 
                 // we are not persisted and no scanning has yet taken place; if we don't require a scan, we are automatically visited.
            if (!RequiresTagScan() || IsVisited)
            {
                IsVisited = true;
                UpdateGpsIconColour(true);
            }
            else
            {
                IsVisited = false;
            }

        }

        private bool TourNotesAvailable() =>
            !string.IsNullOrEmpty(TourNotes) && TourNotes.Trim().Length > 0;

        private bool LocationNotesAvailable() =>
            _tourLocation?.Notes != null && _tourLocation.Notes.Trim().Length > 0;

        private bool TourDefinitionLocationsAvailable() =>
            _tourLocation?.TourDefinitionLocationNotes != null && _tourLocation.TourDefinitionLocationNotes.Trim().Length > 0;

        /// <summary>
        /// True when Visited is null, meaning no outcome has been saved yet; a saved failure
        /// (false) returns false here.
        /// </summary>
        private bool PersistedStateIsNotVisited() => _tourLocation.Visited is null;

        private void SetupButtons()
        {
            bool notPersisted = PersistedStateIsNotVisited();
            NotesButtonVisibility = TourNotesAvailable() || LocationNotesAvailable();
            // The NFC button appears only on iOS, while the QR button has no platform check; both
            // need a scan to be required, which already implies no saved outcome.
            NfcButtonVisibility = (_tourLocation?.TagTypeId == (int)BrivaVan.Settings.TagType.NFC && Device.RuntimePlatform == Device.iOS)
                               &&  notPersisted && RequiresTagScan();

            QrButtonVisibility = _tourLocation?.TagTypeId == (int)BrivaVan.Settings.TagType.QR
                              && notPersisted && RequiresTagScan();

                // Only an unsaved location can be saved again.
                SaveButtonVisibility = notPersisted;
              
            // Comments are always shown for an unsaved location; for a saved one they are shown
            // only if the stored comment is non-blank, and a null comment compares as false.
            if (notPersisted)
            {
                CommentsVisibility = true;
            }
            else
               
                  CommentsVisibility = _tourLocation?.Comments?.Trim().Length > 0;


        }

        private void FailureReasonUiUpdates()
        {
            bool notPersisted = PersistedStateIsNotVisited();
            if (IsVisited)
            {
                SelectedFailureReason = null;
            }
            // The picker and its glyph are active only for a failure that has not been saved; the
            // reason stays visible for any not-visited state, so a saved failure is shown
            // read-only.
            FailureReasonEnabled = (!IsVisited && notPersisted);
            FailureReasonGliphVisibility = FailureReasonEnabled && notPersisted;
            FailureReasonVisibility = !IsVisited;
        }

        private void UpdateGpsIconColour(bool visited)
        {
            GpsIconColor = visited ? "#22B80E" : "#FF4500";
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        private DelegateCommand<ItemTappedEventArgs> _saveButtonTappedCommand;
        public DelegateCommand<ItemTappedEventArgs> SaveButtonTappedCommand =>
            _saveButtonTappedCommand ?? (_saveButtonTappedCommand = new DelegateCommand<ItemTappedEventArgs>(SaveLocationLog));

        /// <summary>
        /// A visited location skips both checks. A failure needs a reason, and a reason whose
        /// Comments flag is set also needs a non-blank comment.
        /// </summary>
        private bool ValidationPassed()
        {
            if (!IsVisited && SelectedFailureReason == null)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequired"), null);
                return false;
            }

            if (!IsVisited && SelectedFailureReason != null && SelectedFailureReason.Comments)
            {
                if (string.IsNullOrWhiteSpace(_comments))
                {
                    _alertService.DisplayAlertWithTitle(_translator.GetValue("FailureReasonRequiresComment"), null);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The finally block clears the busy flag and hides the indicator on every exit path:
        /// failed validation, a GPS error, or a completed save.
        /// </summary>
        private async void SaveLocationLog(ItemTappedEventArgs obj)
        {
            try
            {

                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));

                if (ValidationPassed())
                {

                    // If getting the location reports an error, alert code 675 is shown and
                    // nothing is saved.
                    var (gpsData, operationDetailGps) = await _locationProvider.GetLocationAsync(30);
                    if (operationDetailGps.IsError)
                    {
                        await _alertService.DisplayAlertForCode(675);
                        return;
                    }

                    await LocationLogSaveWorkFlow(gpsData);
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false, null);
            }
        }

        private async Task LocationLogSaveWorkFlow(GPSData gpsData)
        {
            IList<TourLocation> locations = new List<TourLocation>();
            locations.Add(_tourLocation);
            // The failure reason Id is passed only when the location is not visited. The photo
            // list is passed whole, including any placeholder entry.
            var result = await _saveTourLocationWorkFlow.Execute(gpsData, locations, IsVisited, _comments, _tagScanned, !IsVisited ? SelectedFailureReason?.Id : null, _photosList).ConfigureAwait(true);
            // The workflow result is shown as an alert when it is an error; only a successful
            // result goes back with UpdateTourPageUI and the GPS fix.
            await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true, false).ConfigureAwait(true);
            if (!result.OperationDetail.IsError)
            {
                var navigationParam = new NavigationParameters
                {
                    {"UpdateTourPageUI", true},
                    {"GpsData", gpsData}
                };
               await _navigationService.GoBackAsync(navigationParam);
                
            }
        }

        private IList<TourLocationFailureReasons> _failureReasons;
        public IList<TourLocationFailureReasons> FailureReasons
        {
            get => _failureReasons;
            set => SetProperty(ref _failureReasons, value);
        }

        private TourLocationFailureReasons _selectedFailureReason;
        public TourLocationFailureReasons SelectedFailureReason
        {
            get => _selectedFailureReason;
            // A null value is ignored, so once a reason is chosen the setter cannot clear it.
            set
            {
                if (value != null)
                {
                    SetProperty(ref _selectedFailureReason, value);
                }
                // Choosing a reason that needs a comment opens the comments page at once, but not
                // while OnNavigatedTo is still restoring state.
                if (value != null && value.Comments && _canNavigate)
                {
                    NavigateToCommentsPageAsync(null);
                }
            }
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToCommentsPageCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToCommentsPageCommand =>
            _navigateToCommentsPageCommand ?? (_navigateToCommentsPageCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToCommentsPageAsync));

        /// <summary>
        /// The comments page opens read-only for a location with a saved outcome and is given the
        /// current comment.
        /// </summary>
        private async void NavigateToCommentsPageAsync(ItemTappedEventArgs obj)
        {
            var param = new NavigationParameters
            {
                {"ReadOnly", _tourLocation.Visited != null},
                {"comment", _comments}
            };


            await _navigationService.NavigateAsync("CommentsPage", param);
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToPhotosCollectionCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToPhotosCollectionCommand =>
            _navigateToPhotosCollectionCommand ?? (_navigateToPhotosCollectionCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToPhotosCllectionPageAsync));

        private async void NavigateToPhotosCllectionPageAsync(ItemTappedEventArgs obj)
        {
            _loggingService.Trace("Navigate to tour location photos collection page.");
            // Title comes from the location name and is passed with special characters removed.
            var sanitizedTitle = Title.RemoveSpecialChars();
            var param = new NavigationParameters
            {
                {"photos", _photosList},
                {"TitleWithoutSpaces", sanitizedTitle},
                {"SERVICE_TYPE", ServiceType.Tour }
            };


            await _navigationService.NavigateAsync("PhotosCollectionPage", param);
        }

        private bool _commentsVisibility;

        public bool CommentsVisibility
        {
            get => _commentsVisibility;
            set => SetProperty(ref _commentsVisibility, value);
        }

        private bool _failureReasonEnabled;
        public bool FailureReasonEnabled
        {
            get => _failureReasonEnabled;
            set => SetProperty(ref _failureReasonEnabled, value);
        }

        private bool _failureReasonVisibility;
        public bool FailureReasonVisibility
        {
            get => _failureReasonVisibility;
            set => SetProperty(ref _failureReasonVisibility, value);
        }

        private bool _failureReasonGliphVisibility;

        public bool FailureReasonGliphVisibility
        {
            get => _failureReasonGliphVisibility;
            set => SetProperty(ref _failureReasonGliphVisibility, value);
        }

        private bool _nfcButtonVisibility;
        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set => SetProperty(ref _nfcButtonVisibility, value);
        }

        private bool _saveButtonVisibility;
        public bool SaveButtonVisibility
        {
            get => _saveButtonVisibility;
            set => SetProperty(ref _saveButtonVisibility, value);
        }

        private bool _qrButtonVisibility = true;
        public bool QrButtonVisibility
        {
            get => _qrButtonVisibility;
            set => SetProperty(ref _qrButtonVisibility, value);
        }

        private DelegateCommand<ItemTappedEventArgs> _scanNfcCommand;
        public DelegateCommand<ItemTappedEventArgs> ScanNfcCommand =>
            _scanNfcCommand ?? (_scanNfcCommand = new DelegateCommand<ItemTappedEventArgs>(ScanNfc));

        /// <summary>
        /// On other platforms this does nothing; an iOS scan result arrives through the NewTag
        /// event that is attached in OnNavigatedTo.
        /// </summary>
        private void ScanNfc(ItemTappedEventArgs obj)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                _nfcScannerService.ScaniOS();
            }
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToNotesCommand;

        public DelegateCommand<ItemTappedEventArgs> NavigateToNotesCommand =>
            _navigateToNotesCommand ?? (_navigateToNotesCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToNotes));

        /// <summary>
        /// Notes are listed in the order tour, location, then tour-definition notes, skipping blank
        /// ones; an empty list is still sent.
        /// </summary>
        private async void NavigateToNotes(ItemTappedEventArgs obj)
        {
            var param = new NavigationParameters();
            var notesList = new List<string>();

            if (TourNotesAvailable())
            {
                notesList.Add(TourNotes);
            }

            if (LocationNotesAvailable())
            {
                notesList.Add(_tourLocation.Notes);
            }

            if (TourDefinitionLocationsAvailable())
            {
                notesList.Add(_tourLocation.TourDefinitionLocationNotes);
            }

            param.Add("noteInfo", notesList);

            await _navigationService.NavigateAsync("NotesPage", param);
        }

        private DelegateCommand<ItemTappedEventArgs> _scanQrCommand;
        public DelegateCommand<ItemTappedEventArgs> ScanQrCommand =>
            _scanQrCommand ?? (_scanQrCommand = new DelegateCommand<ItemTappedEventArgs>(ScanQR));

        /// <summary>
        /// The "tagCode" subscription is made only after Scan has completed, so only a message sent
        /// after that point is handled.
        /// </summary>
        private async void ScanQR(ItemTappedEventArgs obj)
        {
            await _scannerService.Scan();
            HandleLocationQRCode();
        }
        private void HandleLocationQRCode()
        {
            // The handler unsubscribes before matching, so each subscription handles at most one
            // code.
            MessagingCenter.Subscribe<string>(this, "tagCode", (QrTagCode) =>
            {
                MessagingCenter.Unsubscribe<string>(this, "tagCode");
                HandleQRCodeOrTag(QrTagCode);
            });
        }
    }
}
