using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using CarouselView.FormsPlugin.Abstractions;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using BrivaVan.CustomControls;
using BrivaVan.Data;
using BrivaVan.Features.Form;
using BrivaVan.Features.Form.Answer;
using BrivaVan.Interfaces;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Utilities.Forms;
using BrivaVan.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace BrivaVan.ViewModels
{
    public partial class QuestionAnswerPageViewModel : BindableBase, INavigationAware, INavigatedAware, INavigatingAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILoggingService _loggingService;
        private readonly ISaveFormSubmissionWorkflow _saveFormSubmissionWorkflow;
        private readonly IDependencyServiceWrapper _dependencyService;
        private readonly IMediaService _mediaService;
        private readonly IFileConverter _fileConverter;
        private readonly ICameraOptionsService _cameraOptionsService;
        private readonly IFileUploadDownloadService _fileUploadDownloadService;
        private readonly IXamarinFormsDeviceWrapper _device;
        /// <summary>
        /// Not injected like the other services; the constructor resolves it through the dependency
        /// service wrapper. It is used only to cache a photo whose upload reports an error.
        /// </summary>
        private readonly IDataService _dataService;
        /// <summary>
        /// The form being answered, assigned in OnNavigatedTo. OnNavigatedFrom writes the current
        /// question back into it so the same question can be reopened later.
        /// </summary>
        private FormItem _form;
       
        private IFormSchema formSchema { get; set; }
        /// <summary>
        /// Read from the "NavigateFromTour" navigation parameter on arrival and passed back under
        /// the same key when leaving.
        /// </summary>
        private bool _navigateFromTour;
        private FormSummaryItem _formSummary;

        
        /// <summary>
        /// This property is to show the Minimum prompt at below the Text Entry
        /// </summary>
        private string _minTextLength;        
        private string _textValue;
        private string _textRemainLength;
        private string _hintTextMinimumIcon;
        /// <summary>
        /// Starting colour of the minimum-length hint. SetHintMinimumTextColor replaces it with
        /// green or red once the text has been checked against MinLength.
        /// </summary>
        private string _hintTextMinimumColor = "#C4C0C0";
        private bool _hintTextMinimumVisibility;
        /// <summary>
        /// GetMaxTextLength uses this limit when a text question's TextConfig.MaxLength is 0.
        /// </summary>
        private readonly int DEFAULT_MAX_LENGTH = 100;
        private int _maxTextLength;
        public CustomEditor TextEntry;
        
        //Bool Answer Page
        private string _boolMainColor;
        private DelegateCommand<string> _boolAnswerTappedCommand;
        /// <summary>
        /// Full opacity marks the chosen option and MIN_OPACITY dims the rest. The yes/no buttons
        /// and the rating items both use these two values.
        /// </summary>
        private static readonly double MAIN_OPACITY = 1.0;
        private static readonly double MIN_OPACITY = 0.1;
        /// <summary>
        /// Index 0 belongs to the true button and index 1 to the false button. Entries are changed
        /// in place, so the list itself never raises a change.
        /// </summary>
        public IList<double> BoolOpacity { get; } = new List<double> { MIN_OPACITY, MIN_OPACITY };
        /// <summary>
        /// The name passed to RaisePropertyChanged after BoolOpacity entries change, because the
        /// list reference stays the same and bindings would not otherwise refresh.
        /// </summary>
        const string BoolOpacity_PropertyName = "BoolOpacity";
        
        //Date/Time Answer
        private bool _isScreenBigEnoughForDateTime;
        private bool _allowTimeEntry;
        private string _isDateTimeValidColor = "#F51111";
        private string _isDateTimeValidText;
        private DelegateCommand<FocusEventArgs> _unfocusedDateCommand;
        private DelegateCommand<FocusEventArgs> _unfocusedTimeCommand;
        private TimeSpan _timeValue;
        private string _dateFormat;
        private string _timeFormat;
        private DateTime _dateTimeValue;
        /// <summary>
        /// MinValue and MaxValue mean "no limit". With these defaults MinDateTimeInfo and
        /// MaxDateTimeInfo return empty strings.
        /// </summary>
        private DateTime _minDateTimeValue = DateTime.MinValue;
        private DateTime _maxDateTimeValue = DateTime.MaxValue;

        //Rating and Flag Answer
        private DelegateCommand<string> _ratingTappedCommand;
        /// <summary>
        /// The collection always holds RATING_SIZE items; SetVisibleRating hides those beyond the
        /// question's MaxRating.
        /// </summary>
        private ObservableCollection<RatingItem> _ratingItems = new ObservableCollection<RatingItem>();
        private const int RATING_SIZE = 10;
        /// <summary>
        /// Used when RatingConfig.MaxRating is 0, so a rating question with no configured maximum
        /// shows five items.
        /// </summary>
        private const int DEFAULT_RATING_SIZE = 5;
        private string _ratingIconColor = "#00FFFFFF";
        private string _ratingIconText;

        //Template Answer
        private Dictionary<long, SKPath> inProgressPaths = new Dictionary<long, SKPath>();
        private IList<SKPath> completedPaths = new List<SKPath>();
        /// <summary>
        /// Redo stack of undone template strokes. EnableRedoUndoVisibility empties it when a new
        /// stroke finishes, and SetupRedoUndoVisibility empties it on every question change.
        /// </summary>
        private ConcurrentStack<SKPath> deletedCompletedPaths = new ConcurrentStack<SKPath>();
        private DelegateCommand<SKPaintSurfaceEventArgs> _paintCommand;
        private DelegateCommand<SKTouchEventArgs> _touchCommand;
        /// <summary>
        /// Set when a template or signature stroke is released. It tells the next paint to snapshot
        /// the canvas and save it as the answer, and is cleared after the save. The template and
        /// signature handlers share it.
        /// </summary>
        private bool _isFingerPrinted;
        private SKImage image;
        /// <summary>
        /// Set by Undo and Redo so the next template paint saves the canvas even though no new
        /// stroke was drawn.
        /// </summary>
        private bool _isLatestTemplate;
        /// <summary>
        /// When true, the next template paint reloads the question's blank Base64Image instead of
        /// the saved answer. The paint then resets the flag.
        /// </summary>
        private bool _isClearPath;
        /// <summary>
        /// While true, the next template paint decodes and redraws the background image.
        /// SetupTemplateInfo, Undo and Redo set it so the strokes are drawn over a fresh
        /// background.
        /// </summary>
        public bool _initMapOnce = true;
        /// <summary>
        /// The background bitmap decoded at the last redraw. The template paint scales the canvas
        /// snapshot into this bitmap's pixels, so the saved answer has the source image's size, not
        /// the canvas size.
        /// </summary>
        private SKBitmap originalBitmap;
        private bool _isTemplateImageNotFitted;
        
        //Pick Answer
        private IEnumerable<string> _pickValue;
        private string _selectedPickList; 
        private bool _pickerEnable = true;

        //Selection Answer
        private ObservableCollection<ListItem> _listItems;
        private ListItem _selectedItem;
        private DelegateCommand<ItemTappedEventArgs> _selectionItemTapped;

        //Signature Answer
        private Dictionary<long, SKPath> _signatureInProgressPath = new Dictionary<long, SKPath>();
        private IList<SKPath> _signatureCompletedPath = new List<SKPath>();
        private ConcurrentStack<SKPath> _deletedSignatureCompletedPath = new ConcurrentStack<SKPath>();
        private DelegateCommand<SKPaintSurfaceEventArgs> _paintSignatureCommand;
        /// <summary>
        /// While true, the next signature paint clears the canvas and redraws the stored signature
        /// image. The paint resets it, and Undo, Redo and SetupSignatureInfo(isSwipe: true) set it
        /// again.
        /// </summary>
        public bool _initSignature { get; set; } = true;
        private bool _isSignatureNotFitted;
        private SKImage _signatureImage;
        /// <summary>
        /// Set by Undo and Redo so the next signature paint saves the canvas without a new stroke.
        /// </summary>
        private bool _isNewSignature;
        /// <summary>
        /// Makes the next signature paint wipe the canvas. SetupSignatureInfo sets it when there is
        /// no stored signature.
        /// </summary>
        private bool _isClearSignature;
        private DelegateCommand<SKTouchEventArgs> _touchSigatureCommand;

        
        //Decimal Answer
        private string _decimalPlaceholder;
        private string _decimalValue;
        private string _isDecValidTextColor = "#00FFFFFF";
        private string _isDecValidText;

        //Telephone Answer
        private string _telephoneValue;
        private int _telephoneMaxLength = 16;

        //Postcode Answer
        private string _postcodeValue;
        private int _postcodeMaxLength = 10;

        //Email Answer
        private string _emailAddressValue;
        private string _isEmailAddressValidColor = "#00FFFFFF";
        private string _isEmailAddressValidText;

        //Integer Answer
        private string _intValue;
        private string _intPlaceHolderText;
        private string _isIntValidTextColor = "#00FFFFFF";
        private string _isIntValidText;

        //Photo Answer
        private Dictionary<long, SKPath> _photoInProgressPath = new Dictionary<long, SKPath>();
        private IList<SKPath> _photoCompletedPath = new List<SKPath>();
        private ConcurrentStack<SKPath> _photoDeletedPath = new ConcurrentStack<SKPath>();
        private DelegateCommand<SKPaintSurfaceEventArgs> _paintPhotoCommand;
        private DelegateCommand<SKTouchEventArgs> _touchPhotoCommand;
        /// <summary>
        /// Set when a stroke on the photo is released, so the next PaintPhoto saves a snapshot of
        /// the photo with its drawing.
        /// </summary>
        private bool _isPhotoDrawFinish;
        private bool _showCamera = true;
        private DelegateCommand _takePhotoCommand;
        /// <summary>
        /// True after a new photo is taken, so the first paint saves it as the answer even before
        /// anything is drawn on it.
        /// </summary>
        private bool _initPhoto = true;
        /// <summary>
        /// Bytes of the photo drawn as the canvas background. While null or empty, PaintPhoto draws
        /// nothing.
        /// </summary>
        private byte[] _fileBytes;

        //General Properties
        private bool _isSwipeEnabled;
        private int _position;
        private bool _showIsQuestionMandatoryVisibility;
        private bool _questionHelpTextButtonVisibility;
        private string _questionAnswerPageTitle = string.Empty;
        private bool _questionHasAnswer;
        private bool _undoVisibility;
        private bool _redoVisibility;
        private IList<QuestionItem> _questionItems = new List<QuestionItem>();
        private string _questionPositionText = string.Empty;
        private FormSectionItem _section;
        /// <summary>
        /// Re-entry guard: the tap, scroll, clear, help, undo and redo commands observe it and
        /// cannot execute while it is true.
        /// </summary>
        private bool _alreadyHandlingTap;
        private DelegateCommand<ItemTappedEventArgs> _questionSelectedCommand;
        private DelegateCommand<ItemTappedEventArgs> _showQuestionHelpTextCommand;
        private DelegateCommand<ItemTappedEventArgs> _clearAnswerCommand;
        private DelegateCommand _undoCommand;
        private DelegateCommand _redoCommand;
        
        /// <summary>
        /// Stores the services and resolves IDataService from the dependency service wrapper. It
        /// then takes the yes/no highlight colour from the theme; if any part of the configuration
        /// chain is missing, BoolMainColor is left null.
        /// </summary>
        public QuestionAnswerPageViewModel(
            INavigationService navigationService,
            IAlertService alertService,
            ITranslator translator, 
            IApplicationProperties applicationProperties, 
            IActivityIndicatorService activityIndicatorService,
            ILoggingService loggingService,
            ISaveFormSubmissionWorkflow saveFormSubmissionWorkflow,
            IDependencyServiceWrapper dependencyService,
            IFileConverter fileConverter, 
            IConfigurationManager configurationManager, 
            IMediaService mediaService,
            ICameraOptionsService cameraOptionsService,
            IFileUploadDownloadService fileUploadDownloadService,
            IXamarinFormsDeviceWrapper device)
        {
            this._navigationService = navigationService;
            this._dependencyService = dependencyService;
            this._alertService = alertService;
            this._translator = translator;
            this._applicationProperties = applicationProperties;
            this._configurationManager = configurationManager;
            this._loggingService = loggingService;
            this._saveFormSubmissionWorkflow = saveFormSubmissionWorkflow;
            this._fileConverter = fileConverter;
            this._mediaService = mediaService;
            this._cameraOptionsService = cameraOptionsService;
            this._fileUploadDownloadService = fileUploadDownloadService;
            this._device = device;

            // This service is not a constructor parameter, so it is looked up here; the photo
            // upload continuation needs it.
            _dataService = _dependencyService.Get<IDataService>();
            BoolMainColor = _configurationManager?.Config?.ThemeColours?.Main;
        }

        /// <summary>
        /// Private, but it still raises PropertyChanged through SetProperty.
        /// </summary>
        private FormItem Form
        {
            get { return _form; }
            set { SetProperty(ref _form, value); }
        }

        public string BackgroundColor
        {
            // Read from configuration on every access, without null checks along the chain.
            get { return _configurationManager.Config.ThemeColours.Background; }
        }

        public FormSummaryItem FormSummary
        {
            get { return _formSummary; }
            set { SetProperty(ref _formSummary, value); }
        }

        private DelegateCommand<PositionSelectedEventArgs> positionSelected;

        public DelegateCommand<PositionSelectedEventArgs> PositionSelected
        {
            get
            {
                return positionSelected ??
                       (positionSelected = new DelegateCommand<PositionSelectedEventArgs>(OnPositionSelected));
            }
        }

        private bool _notApplicableVisibility;
        /// <summary>
        /// SetNotApplicableVisibility sets this from the question's NotApplicable flag and the
        /// form's allowNotApplicable. The N/A and applicable handlers flip it.
        /// </summary>
        public bool NotApplicableVisibility
        {
            get { return _notApplicableVisibility; }
            set { SetProperty(ref _notApplicableVisibility, value); }
        }

        private DelegateCommand notApplicableCommand;

        public DelegateCommand NotApplicableCommand
        {
            get
            {
                return notApplicableCommand ??
                       (notApplicableCommand = new DelegateCommand(NotApplicable));
            }
        }

        /// <summary>
        /// Asks for confirmation first. On Yes, a question not already marked is flagged
        /// NotApplicable and made dirty and valid, so the next DeepSaveAnswers saves the N/A state.
        /// The clear button is hidden as well. The stored answer value is left alone here;
        /// SetNotApplicableVisibility nulls SubmissionValue the next time this question is set up.
        /// </summary>
        private async void NotApplicable()
        {
            var notApplicableAlert = await _alertService.DisplayAlertAsync(
                _translator.GetValue("ConfirmationRequired"), 
                _translator.GetValue("NotApplicableConfirmation"),
                    _translator.GetValue("Yes"), _translator.GetValue("No"));

            if (notApplicableAlert)
            {
                if (!SelectedQuestion.NotApplicable)
                {
                    SelectedQuestion.NotApplicable = true;
                    NotApplicableVisibility = false;
                    SelectedQuestion.AnswerIsDirty = true;
                    SelectedQuestion.AnswerIsValid = true;
                    QuestionHasAnswer = false;
                }
            }
        }

        private DelegateCommand applicableCommand;

        public DelegateCommand ApplicableCommand
        {
            get
            {
                return applicableCommand ??
                       (applicableCommand = new DelegateCommand(Applicable));
            }
        }

        /// <summary>
        /// Reverses NotApplicable after confirmation. If a TempAnswer exists, the question is made
        /// dirty and valid so that answer is saved again. Otherwise both flags are false and
        /// DeepSaveAnswers skips the question.
        /// </summary>
        private async void Applicable()
        {
            var applicableAlert = await _alertService.DisplayAlertAsync(
                _translator.GetValue("ConfirmationRequired"), 
                _translator.GetValue("ApplicableConfirmation"),
                _translator.GetValue("Yes"), _translator.GetValue("No"));

            
            if (applicableAlert)
            {
                SelectedQuestion.NotApplicable = false;
                NotApplicableVisibility = !SelectedQuestion.NotApplicable;
                if (SelectedQuestion.TempAnswer != null)
                {
                    SelectedQuestion.AnswerIsDirty = true;
                    SelectedQuestion.AnswerIsValid = true;
                }
                else
                {
                    SelectedQuestion.AnswerIsDirty = false;
                    SelectedQuestion.AnswerIsValid = false;

                }
            }
        }

      

        /// <summary>
        /// Runs when the carousel settles on a question. It refreshes the help and clear buttons
        /// and then saves, so every swipe is a save point for answers edited so far.
        /// </summary>
        private void OnPositionSelected(CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs obj)
        {
            CheckHelpTextButtonVisibility();
            EnableClearButton();
            DeepSaveAnswers();
        }
        /// <summary>
        /// Counts questions by QuestionStatus and assigns a new summary object so bindings refresh.
        /// Example: with 2 Answered, 1 UnansweredNonMandatory and 2 UnansweredMandatory questions,
        /// the counts are 2, 1 and 2. Questions with any other status are not counted.
        /// </summary>
        private void UpdateFormSummary()
        {
            FormSummary = new FormSummaryItem
            {
                AnsweredCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.Answered),
                UnansweredCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredNonMandatory),
                MandatoryCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredMandatory)
            };
        }

        #region MyRegion

        private DelegateCommand<CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs> scrolled;

    /// <summary>
    /// CanExecute is false while AlreadyHandlingTap is true, so a scroll event that arrives during
    /// GoBackAsync is not handled.
    /// </summary>
    public DelegateCommand<CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs> Scrolled
    {
        get
        {
            return scrolled ?? (scrolled = new DelegateCommand<CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs>(OnScrolled, x => !AlreadyHandlingTap)
                                 .ObservesProperty(() => AlreadyHandlingTap));
        }
    }

    /// <summary>
    /// The static _firstTimeNavigatedTo flag, set by OnNavigatedTo, makes the first scroll event
    /// after arrival only reset the flag. Later events hide the keyboard, and a rightward scroll on
    /// the last question navigates back. The flag is set to true again before navigating, so the
    /// next scroll event only resets it instead of going back a second time.
    /// </summary>
    private async void OnScrolled(CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs obj)
    {
        AlreadyHandlingTap = true;
        if (_firstTimeNavigatedTo == false)
        {
            var keyboardHelper = _dependencyService.Get<IKeyboardHelper>();
            keyboardHelper.HideKeyboard();
            if (obj.Direction == ScrollDirection.Right && QuestionItems.Count() - 1 == Position && _firstTimeNavigatedTo == false)
            {
                _firstTimeNavigatedTo = true;
                await _navigationService.GoBackAsync();                
            }
        }
        else
        {
            _firstTimeNavigatedTo = false;
        }
        AlreadyHandlingTap = false;
    }
        #endregion

        #region Photo

        /// <summary>
        /// Turns drawn or photographed image bytes into an answer. Signature and template answers
        /// are the Base64 text of the bytes, compared against SubmissionValue. A photo answer is a
        /// file name built from section and question ids: section 3, question 12 gives "3-12.jpg".
        /// It is compared against TempAnswer, and the bytes themselves go to PhotoAnswer and, when
        /// possible, to the server.
        /// </summary>
        private void StoreImageDataIntoSubmissionValue(byte[] imageBytes)
        {
            if (imageBytes == null)
            {
                return;
            }

            // SelectedQuestion is read on each check, so all branches use whatever question is at
            // Position right now.
            if (SelectedQuestion?.AnswerType == AnswerType.Sig || SelectedQuestion?.AnswerType == AnswerType.Template)
            {
                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: _fileConverter.BytesToBase64String(imageBytes),
                    answerValidator: GetAnswerValidatorInstance());
            }
            else if (SelectedQuestion?.AnswerType == AnswerType.Photo)
            {
                var imageName = $"{SelectedQuestion.SectionId}-{SelectedQuestion.Id}.jpg";
                #region  Upload
                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.TempAnswer,
                    newAnswer: imageName,
                    answerValidator: GetAnswerValidatorInstance());
                // Keeping the bytes on the question lets SetPhoto redraw the photo when the user
                // returns to it.
                SelectedQuestion.PhotoAnswer = imageBytes;



                // Only a form with a PublishedId is uploaded. Without one, the bytes stay only in
                // PhotoAnswer.
                if (Form.PublishedId.HasValue)
                {
                    var photoQuestion = SelectedQuestion;
                    // The task is not awaited. The method returns at once and the continuation
                    // below runs when the upload finishes.
                    Task<OperationDetail> uploadTask = _fileUploadDownloadService.UploadFormPhoto(
                        submissionId: Form.SubmissionId,
                        publishedId: Form.PublishedId.Value,
                        sectionId: SelectedQuestion.SectionId,
                        questionId: SelectedQuestion.Id,
                        photoImage: imageBytes);

                    // An ErrorCode above zero counts as a failed upload, and the bytes are written
                    // to the local photo cache instead. Form is read when the continuation runs,
                    // not when the upload started.
                    uploadTask.GetAwaiter().OnCompleted(() =>
                    {
                        if (uploadTask.Result.ErrorCode > 0)
                        {
                            // The question is captured when the upload starts, so the cache entry
                            // goes under the photo's own question even if the user has swiped
                            // away.
                            _dataService.InsertCachedFormPhoto(
                                Form.SubmissionId,
                                Form.PublishedId.Value,
                                photoQuestion.SectionId,
                                photoQuestion.Id,
                                imageBytes);
                        }
                    });
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Static lock object guarding the FirstTimeNavigatedTo property.
        /// </summary>
        private static object obj = new object();
        public bool FirstTimeNavigatedTo
        {
            get
            {
                lock (obj)
                {
                    return _firstTimeNavigatedTo;
                }
            }
            set
            {
                lock (obj)
                {
                    _firstTimeNavigatedTo = value;
                }
            }
        }
        /// <summary>
        /// Static, so every instance of this view model shares it. OnScrolled reads and writes this
        /// field directly rather than through the locked property.
        /// </summary>
        private static bool _firstTimeNavigatedTo = false;
        
        #region Show Swype Tip
        private bool _showSwipeToolTip;

        public bool ShowSwipeToolTip
        {
            get { return _showSwipeToolTip; }
            set { SetProperty(ref _showSwipeToolTip, value); }
        }

        private DelegateCommand<ItemTappedEventArgs> _onSwipeTipOkButtonTappedCommand;

        public DelegateCommand<ItemTappedEventArgs> OnSwipeTipOkButtonTappedCommand
        {
            get
            {
                return _onSwipeTipOkButtonTappedCommand ?? (_onSwipeTipOkButtonTappedCommand = new DelegateCommand<ItemTappedEventArgs>(OnSwipeTipOkButtonTapped, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        /// <summary>
        /// The OK button on the swipe tip stores false under "ShowToolTip" and hides the tip.
        /// RefreshUI reads that preference back, so the tip stays hidden on later visits.
        /// </summary>
        private void OnSwipeTipOkButtonTapped(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                SaveHideTipPreference();
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Save Hide Tip Preference
        /// </summary>
        private void SaveHideTipPreference(bool showSwipeToolTip = false)
        {
            // RefreshUI reads this key, with true as its default.
            _applicationProperties.SaveProperty("ShowToolTip", showSwipeToolTip);
            ShowSwipeToolTip = showSwipeToolTip;
        }
        #endregion


        #region Text Answer
        /// <summary>
        /// For text questions this returns TextConfig.MaxLength, or DEFAULT_MAX_LENGTH when that is
        /// 0, so MaxLength 0 gives 100 and MaxLength 250 gives 250. Every other answer type gets
        /// int.MaxValue, meaning no limit.
        /// </summary>
        public int GetMaxTextLength(IQuestionItem questionItem)
        {
            if (questionItem.AnswerType == AnswerType.Text)
            {
                return ((TextConfig)questionItem.AnswerConfig)?.MaxLength == 0 ? DEFAULT_MAX_LENGTH : ((TextConfig)questionItem.AnswerConfig).MaxLength;
            }
            return int.MaxValue;
        }
        
        public string MinTextLength
        {
            get { return _minTextLength; }
            set
            {
                SetProperty(ref _minTextLength, value);
            }
        }

        /// <summary>
        /// For text questions an over-long value is first truncated. HasExtraCharacters assigns the
        /// shortened text back to TextValue, and that nested call does the answer update, so the
        /// outer call returns. Example with a limit of 5: typing "abcdef" stores it briefly, the
        /// nested call handles "abcde", then the outer call exits. A value within the limit is
        /// validated and the hint icon and remaining count are refreshed.
        /// </summary>
        public string TextValue
        {
            get { return _textValue; }
            set
            {
                SetProperty(ref _textValue, value);
                if (SelectedQuestion?.AnswerType == AnswerType.Text)
                {
                    if (HasExtraCharacters(value))
                    {
                        return;
                    }
                    HandleAnswerUpdate(
                        previousAnswer: SelectedQuestion.SubmissionValue,
                        newAnswer: _textValue,
                        answerValidator: GetAnswerValidatorInstance());
                    HintTextMinimumVisibility = !string.IsNullOrEmpty(TextValue);
                    SetMinLength();
                    SetRemainLength();
                }
            }
        }

        /// <summary>
        /// Returns true only after it has reassigned TextValue with the truncated text. A null
        /// _textValue, or text already within the limit, returns false.
        /// </summary>
        private bool HasExtraCharacters(string input)
        {
            var cleanInput = RemoveExtraCharacters(input);
            if (_textValue != null && !_textValue.Equals(cleanInput))
            {
                TextValue = cleanInput;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the icon by comparing the text length with TextConfig.MinLength: MinLength 3
        /// with "ab" gives the red icon, and "abc" gives the green one. A null TextValue makes the
        /// comparison false, so the red icon is shown. SetHintMinimumTextColor then derives the
        /// colour from the icon chosen here.
        /// </summary>
        private void SetMinLength()
        {
            var answerConfig = (TextConfig)SelectedQuestion?.AnswerConfig;
            HintTextMinimumIcon = answerConfig.MinLength <= TextValue?.Length ? "\uE370" : "\uE36B";
            SetHintMinimumTextColor();
        }

        private void SetHintMinimumTextColor()
        {
            HintTextMinimumColor = HintTextMinimumIcon == "\uE370" ? "#22B80E" : "#F51111";
        }

        /// <summary>
        /// The remaining count is MaxTextLength minus the text length: 100 and "hello" give "95". A
        /// null text makes the difference null, which prints as an empty string, so the
        /// TextRemainLength getter falls back to MaxTextLength.
        /// </summary>
        private void SetRemainLength()
        {
            var max = MaxTextLength;
            var remain = max - TextValue?.Length;
            TextRemainLength = remain.ToString();
        }

        /// <summary>
        /// Remove(MaxTextLength) keeps the first MaxTextLength characters. Null, empty and in-range
        /// input is returned unchanged.
        /// </summary>
        private string RemoveExtraCharacters(string input)
        {
            if (!string.IsNullOrEmpty(input) && input.Length > MaxTextLength)
            {
                return input.Remove(MaxTextLength);
            }
            return input;
        }

        /// <summary>
        /// An empty stored value reads as the full MaxTextLength, so the counter shows the limit
        /// before anything is typed.
        /// </summary>
        public string TextRemainLength
        {
            get
            {
                return string.IsNullOrEmpty(_textRemainLength) ? MaxTextLength.ToString() : _textRemainLength;
            }
            set
            {
                SetProperty(ref _textRemainLength, value);
            }
        }

        public string HintTextMinimumIcon
        {
            get { return _hintTextMinimumIcon; }
            set
            {
                SetProperty(ref _hintTextMinimumIcon, value);
            }
        }

        public string HintTextMinimumColor
        {
            get { return _hintTextMinimumColor; }
            set
            {
                SetProperty(ref _hintTextMinimumColor, value);
            }
        }
        public bool HintTextMinimumVisibility
        {
            get { return _hintTextMinimumVisibility; }
            set
            {
                SetProperty(ref _hintTextMinimumVisibility, value);
            }
        }

        /// <summary>
        /// SetSelectedQuestionValue assigns this before TextValue, so truncation and the remaining
        /// count use the new question's limit.
        /// </summary>
        public int MaxTextLength
        {
            get { return _maxTextLength; }
            set
            {
                SetProperty(ref _maxTextLength, value);
            }
        }
        #endregion

        #region Boolean Answer
        public string BoolMainColor
        {
            get { return _boolMainColor; }
            set { SetProperty(ref _boolMainColor, value); }
        }

        public DelegateCommand<string> BoolAnswerTappedCommand
        {
            get
            {
                return _boolAnswerTappedCommand ??
                       (_boolAnswerTappedCommand = new DelegateCommand<string>(BoolAnswerTapped));
            }
        }

        /// <summary>
        /// The command parameter is the text "True" or "False". bool.Parse throws on anything else.
        /// The buttons are recoloured before validation, so the tapped choice is highlighted even
        /// if the validator rejects it.
        /// </summary>
        private void BoolAnswerTapped(string boolAnswer)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Bool)
            {
                return;
            }

            var boolAnswerParsed = (bool?)bool.Parse(boolAnswer);

            SetBoolButtonColours(boolAnswerParsed);

            HandleAnswerUpdate(
                previousAnswer: SelectedQuestion.SubmissionValue,
                newAnswer: boolAnswerParsed,
                answerValidator: GetAnswerValidatorInstance());
        }

        /// <summary>
        /// Highlights the true button at index 0 or the false button at index 1. true gives [1.0,
        /// 0.1], false gives [0.1, 1.0], and null dims both. Nothing happens when the list has
        /// fewer than two entries.
        /// </summary>
        private void SetBoolButtonColours(bool? currentBoolAnswer)
        {
            if (BoolOpacity?.Count >= 2)
            {
                if (currentBoolAnswer.HasValue)
                {
                    BoolOpacity[0] = currentBoolAnswer == true ? MAIN_OPACITY : MIN_OPACITY;
                    BoolOpacity[1] = currentBoolAnswer == false ? MAIN_OPACITY : MIN_OPACITY;
                }
                else
                {
                    BoolOpacity[0] = MIN_OPACITY;
                    BoolOpacity[1] = MIN_OPACITY;
                }
                RaisePropertyChanged(BoolOpacity_PropertyName);
            }
        }
        #endregion

        #region Date and Time Answer
        public bool IsScreenBigEnoughForDateTime
        {
            get { return _isScreenBigEnoughForDateTime; }
            set { SetProperty(ref _isScreenBigEnoughForDateTime, value); }
        }

        public bool AllowTimeEntry
        {
            get { return _allowTimeEntry; }
            set
            {
                SetProperty(ref _allowTimeEntry, value);
            }
        }

        public string IsDateTimeValidColor
        {
            get { return _isDateTimeValidColor; }
            set { SetProperty(ref _isDateTimeValidColor, value); }

        }
        public string IsDateTimeValidText
        {
            get { return _isDateTimeValidText; }
            set { SetProperty(ref _isDateTimeValidText, value); }
        }



        public DelegateCommand<FocusEventArgs> UnfocusedDateCommand
        {
            get
            {
                return _unfocusedDateCommand ?? (_unfocusedDateCommand = new DelegateCommand<FocusEventArgs>(UnfocusedDate));
            }
        }

        /// <summary>
        /// Runs when the date picker loses focus, and only for questions with a DateConfig. The
        /// picked day gets Unspecified kind. With time entry allowed, the current time of day is
        /// added and the answer is a DateTime. Without it, the answer is the text "yyyy-MM-dd".
        /// When the question is dirty, TimeValue is synced from TempAnswer and the validity icon
        /// set; otherwise the icon is hidden.
        /// </summary>
        private void UnfocusedDate(FocusEventArgs args)
        {
            if (!(SelectedQuestion?.AnswerConfig is DateConfig))
            {
                return;
            }
            // Replaces the placeholder format set when no answer was stored, so the picker shows
            // the real date from now on.
            DateFormat = "dd-MM-yyyy";
            var dateConfig = (DateConfig)SelectedQuestion.AnswerConfig;

            var dateValue = ((DatePicker)args.VisualElement).Date;
            dateValue = DateTime.SpecifyKind(dateValue, DateTimeKind.Unspecified);

            if (dateConfig.AllowTimeEntry)
            {
                // A freshly picked day therefore carries the time at which it was picked, until
                // the time picker changes it.
                dateValue = dateValue.AddTicks(DateTime.Now.TimeOfDay.Ticks);
                TimeFormat = "HH:mm";

                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: dateValue,
                    answerValidator: GetAnswerValidatorInstance());
            }
            else
            {
                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: dateValue.ToString("yyyy-MM-dd"),
                    answerValidator: GetAnswerValidatorInstance());
            }

            // TempAnswer only changes when an answer is valid, so after an invalid edit this syncs
            // TimeValue from the last valid answer. TempAnswer can be a DateTime or a date string.
            if (SelectedQuestion.AnswerIsDirty)
            {
                if (SelectedQuestion?.TempAnswer != null)
                {
                    if (SelectedQuestion?.TempAnswer is DateTime)
                    {
                        var dateTime = (DateTime) SelectedQuestion?.TempAnswer;
                        TimeValue = dateTime.TimeOfDay;
                    }
                    else
                    {
                        var dateTime = (string) SelectedQuestion?.TempAnswer;
                        TimeValue = DateTime.Parse(dateTime).TimeOfDay;
                    }
                }

                SetDateTimeValidationColor();
            }
            else
            {
                IsDateTimeValidColor = "#00FFFFFF";
            }
        }
        /// <summary>
        /// Applies the red or green icon and colour according to the question's AnswerIsValid,
        /// which the preceding HandleAnswerUpdate has just set.
        /// </summary>
        private void SetDateTimeValidationColor()
        {
            //Show Red X
            if (!SelectedQuestion.AnswerIsValid)
            {
                IsDateTimeValidColor = "#F51111";
                IsDateTimeValidText = "\uE36B";
            }
            //Show Green Tick
            else
            {
                IsDateTimeValidColor = "#22B80E";
                IsDateTimeValidText = "\uE370";
            }
        }



        

        public DelegateCommand<FocusEventArgs> UnfocusedTimeCommand
        {
            get
            {
                return _unfocusedTimeCommand ?? (_unfocusedTimeCommand = new DelegateCommand<FocusEventArgs>(UnfocusedTime));
            }
        }

        /// <summary>
        /// Runs when the time picker loses focus. It joins the date part of DateTimeValue with the
        /// picked time: for day D and 09:15 the answer is D at 09:15 with Unspecified kind.
        /// Validation uses TimeValidator instead of the per-type validator.
        /// </summary>
        private void UnfocusedTime(FocusEventArgs args)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Date)
            {
                return;
            }
            if (args != null)
            {
                TimeFormat = "HH:mm";
                DateFormat = "yyyy-MM-dd";
                var timeValue = ((TimePicker)args.VisualElement)?.Time;
                var dateValue = DateTimeValue.Date;
                // A UTC date is converted to local time and then cut back to midnight, so the day
                // used is the local one.
                dateValue = dateValue.Kind == DateTimeKind.Utc ? dateValue.ToLocalTime() : dateValue;
                dateValue = dateValue.Date;
                if (timeValue != null)
                {
                    dateValue = dateValue.AddTicks(timeValue.Value.Ticks);
                    dateValue = DateTime.SpecifyKind(dateValue, DateTimeKind.Unspecified);
                }

                if (SelectedQuestion != null) HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: dateValue,
                    answerValidator: GetAnswerValidatorInstance(IsTimeValidator: true));

                if (SelectedQuestion.AnswerIsDirty)
                {
                    SetDateTimeValidationColor();
                }
                else
                {
                    IsDateTimeValidColor = "#00FFFFFF";
                }
            }
        }


        public TimeSpan TimeValue
        {
            get { return _timeValue; }
            set { SetProperty(ref _timeValue, value); }
        }

        public string DateFormat
        {
            get{return  _dateFormat;}

            set { SetProperty(ref _dateFormat ,value);
            }
        }
        public string TimeFormat
        {
            get { return _timeFormat; }
            set { SetProperty(ref _timeFormat, value); }
        }

        public DateTime DateTimeValue
        {
            get { return _dateTimeValue; }
            set { SetProperty(ref _dateTimeValue, value); }
        }

        public DateTime MinDateTimeValue
        {
            get { return _minDateTimeValue; }
            set { SetProperty(ref _minDateTimeValue, value); }
        }

        public DateTime MaxDateTimeValue
        {
            get { return _maxDateTimeValue; }
            set { SetProperty(ref _maxDateTimeValue, value); }
        }

        public string MinDateTimeInfo
        {
            // Returns "Min Date: " with the limit in local time only when MinDateTimeValue is
            // later than the lowest possible date. Otherwise it returns an empty string, so the
            // default value shows nothing.
            get { return MinDateTimeValue > DateTime.MinValue.ToLocalTime() ? "Min Date: " + MinDateTimeValue.ToLocalTime() : string.Empty; }
        }
        
        public string MaxDateTimeInfo
        {
            // Mirror of MinDateTimeInfo: empty unless MaxDateTimeValue is set below the largest
            // possible date.
            get { return MaxDateTimeValue < DateTime.MaxValue.ToLocalTime() ? "Max Date: " + MaxDateTimeValue.ToLocalTime() : string.Empty; }
        }
        #endregion

        #region Rating Answer
        public DelegateCommand<string> RatingTappedCommand
        {
            get
            {
                return _ratingTappedCommand = _ratingTappedCommand ?? new DelegateCommand<string>(RatingTapped);
            }
        }
        public ObservableCollection<RatingItem> RatingItems
        {
            get { return _ratingItems; }
            set { SetProperty(ref _ratingItems, value); }
        }

        /// <summary>
        /// The parameter is the tapped item's 1-based position as text, and null is treated as 0.
        /// The items are recoloured before validation. The validity icon is shown only once the
        /// question is dirty.
        /// </summary>
        private void RatingTapped(string ratingPosition)
        {
            var currentRatingPosition = int.Parse(ratingPosition ?? "0");

            SetRatingPositionColor(currentRatingPosition);

            if (SelectedQuestion != null)
            {
                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: currentRatingPosition,
                    answerValidator: GetAnswerValidatorInstance());
                if (SelectedQuestion.AnswerIsDirty)
                {
                    SetRatingIconTextAndColor();
                }
                else
                {
                    RatingIconColor = "#00FFFFFF";
                }
            }

        }

        private void SetRatingIconTextAndColor()
        {
            if (!SelectedQuestion.AnswerIsValid)
            {
                RatingIconColor = "#F51111";
                RatingIconText = "\uE36B";
            }
            else
            {
                RatingIconColor = "#22B80E";
                RatingIconText = "\uE370";
            }
        }

        /// <summary>
        /// Highlights the items before the tapped position. Position 3 of 10 makes items 0 to 2
        /// full opacity and 3 to 9 dim. Position 0 dims every item.
        /// </summary>
        private void SetRatingPositionColor(int currentRatingPosition)
        {
            var chosenDefaultRating = currentRatingPosition == 0;
            for (var i = 0; i < RatingItems.Count; i++)
            {
                if (chosenDefaultRating)
                {
                    RatingItems[i].RatingOpacity = MIN_OPACITY;
                }
                else
                {
                    RatingItems[i].RatingOpacity = i < currentRatingPosition ? MAIN_OPACITY : MIN_OPACITY;
                }
            }
        }

        public string RatingIconColor
        {
            get { return _ratingIconColor; }
            set { SetProperty(ref _ratingIconColor, value); }
        }

        public string RatingIconText
        {
            get { return _ratingIconText; }
            set { SetProperty(ref _ratingIconText, value); }
        }
        #endregion

        #region Template Answer
        public DelegateCommand<SKPaintSurfaceEventArgs> PaintCommand {
            get {
                return _paintCommand = _paintCommand ?? new DelegateCommand<SKPaintSurfaceEventArgs>(PaintImageSurface);
            }
        }

        public DelegateCommand<SKTouchEventArgs> TouchCommand {
            get {
                return _touchCommand = _touchCommand ?? new DelegateCommand<SKTouchEventArgs>(FingerPaint);
            }
        }

        public bool IsTemplateImageNotFitted
        {
            get => _isTemplateImageNotFitted;
            set => SetProperty(ref _isTemplateImageNotFitted, value);
        }

        /// <summary>
        /// Called when a template question becomes current. It drops all strokes and the redo
        /// stack, and sets _initMapOnce so the next paint redraws the background from the saved
        /// answer or the blank template. The canvas is invalidated only if the view has already
        /// attached it to the question.
        /// </summary>
        private void SetupTemplateInfo()
        {
            inProgressPaths.Clear();
            completedPaths.Clear();
            deletedCompletedPaths.Clear();
            _initMapOnce = true;
            if (SelectedQuestion.TemplateCanvas != null)
            {
                SelectedQuestion.TemplateCanvas.InvalidateSurface();
            }
        }

        /// <summary>
        /// Paint handler for template questions. When _initMapOnce or _isClearPath is set, it first
        /// redraws the background image. It then draws every stroke and refreshes the undo and redo
        /// buttons. After a finished stroke or an undo or redo, it snapshots the canvas, scales the
        /// snapshot into the background bitmap's pixel buffer, encodes that buffer as JPEG and
        /// stores it as the answer. Swiping is re-enabled afterwards.
        /// </summary>
        private void PaintImageSurface(SKPaintSurfaceEventArgs canvasView)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Template)
            {
                return;
            }
            SKCanvas canvas = canvasView.Surface.Canvas;

            if (_initMapOnce || _isClearPath)
            {
                var base64Image = GetBase64ImageString();
                InitImage(canvas, canvasView, base64Image);
                _initMapOnce = false;
                _isClearPath = false;
                IsSwipeEnabled = true;
            }
            DrawPath(canvas);
            // Called before _isFingerPrinted is cleared below, because a set flag is what makes it
            // empty the redo stacks.
            EnableRedoUndoVisibility();
            if (_isFingerPrinted || _isLatestTemplate)
            {
                image = canvasView.Surface.Snapshot();
                image.Encode(SKEncodedImageFormat.Png, 100);
                // PeekPixels exposes originalBitmap's own pixel buffer, so ScalePixels writes the
                // snapshot into it at the original image size. The background bitmap is
                // overwritten by the drawn result.
                var info = originalBitmap.PeekPixels();
                image.ScalePixels(info, SKFilterQuality.High);
                StoreImageDataIntoSubmissionValue(info.Encode(SKEncodedImageFormat.Jpeg, 100).ToArray());
                _isLatestTemplate = false;
                _isFingerPrinted = false;
                IsSwipeEnabled = true;
            }
        }

        /// <summary>
        /// Chooses the background image. Normally the saved answer is used when it is valid Base64,
        /// and the question's blank Base64Image otherwise. When a clear is pending, the blank
        /// template is always used.
        /// </summary>
        private string GetBase64ImageString()
        {
            if (!_isClearPath)
            {
                if (SelectedQuestion.SubmissionValue != null && _fileConverter.IsBase64((string)SelectedQuestion.SubmissionValue, _loggingService))
                {
                    return (string)SelectedQuestion.SubmissionValue;
                }
                else
                {
                    return SelectedQuestion.Base64Image;
                }
            }
            else
            {
                return SelectedQuestion.Base64Image;
            }
        }

        /// <summary>
        /// Template strokes are blue and 3 pixels wide. Finished strokes are drawn before
        /// in-progress ones, so a stroke still being drawn shows live on top.
        /// </summary>
        private void DrawPath(SKCanvas canvas)
        {
            var paint = new SKPaint
            {
                Color = Color.Blue.ToSKColor(),
                Style = SKPaintStyle.Stroke,
                FilterQuality = SKFilterQuality.High,
                StrokeWidth = 3
            };

            foreach (var path in completedPaths)
            {
                canvas.DrawPath(path, paint);
            }

            foreach (var path in inProgressPaths.Values)
            {
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Keeps the decoded bitmap in originalBitmap, where PaintImageSurface later writes the
        /// saved result. The resized copy is drawn at the top-left corner.
        /// </summary>
        private void InitImage(SKCanvas canvas, SKPaintSurfaceEventArgs canvasView, string base64Image)
		{
            originalBitmap = _fileConverter.ConvertString64ToSKBitmap(base64Image);
            var resized = GetBitmapToProportionalRatio(canvasView.Info, originalBitmap);
            canvas.DrawBitmap(resized, 0, 0);
		}

        /// <summary>
        /// An image that fits inside the canvas in both dimensions is stretched to exactly the
        /// canvas size: 400x300 on an 800x600 canvas becomes 800x600. A larger image has both sides
        /// multiplied by the question's ScaleFactor and floored: 1600x1200 with 0.5 gives 800x600.
        /// </summary>
        private SKBitmap GetBitmapToProportionalRatio(SKImageInfo info, SKBitmap originalImage)
        {
            if (originalImage.Height <= info.Height && originalImage.Width <= info.Width)
            {
                SKImageInfo imageInfo = new SKImageInfo(info.Width, info.Height, info.ColorType, info.AlphaType);
                return originalImage.Resize(imageInfo, SKBitmapResizeMethod.Lanczos3);
            }

            // if the image is bigger than target canvas
            var h = (int)Math.Floor(SelectedQuestion.ScaleFactor * originalImage.Height);
            var w = (int)Math.Floor(SelectedQuestion.ScaleFactor * originalImage.Width);
            SKImageInfo imageInfoa = new SKImageInfo(w, h, info.ColorType, info.AlphaType);
            
            return originalImage.Resize(imageInfoa, SKBitmapResizeMethod.Lanczos3);
        }

        /// <summary>
        /// Touch handler for template drawing. Each touch disables swiping so the carousel does not
        /// move while drawing; the paint that saves the stroke turns it back on. Pressed starts a
        /// path keyed by the touch Id, unless that Id is already active. Moved extends it, Released
        /// moves it to completedPaths and flags a save, and Cancelled drops it unsaved.
        /// </summary>
        private void FingerPaint(SKTouchEventArgs fingerTouchPathInfo)
        {
            IsSwipeEnabled = false;
            var inProgressPath = new SKPath
            {
                FillType = SKPathFillType.EvenOdd
            };
            if (fingerTouchPathInfo != null)
            {
                switch (fingerTouchPathInfo.ActionType)
                {
                    case SKTouchAction.Pressed:
                        if (!inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPath.MoveTo(fingerTouchPathInfo.Location);
                            inProgressPaths.Add(fingerTouchPathInfo.Id, inProgressPath);
                        } 
                        break;
                    case SKTouchAction.Moved:
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPath = inProgressPaths[fingerTouchPathInfo.Id];
                            inProgressPath.LineTo(fingerTouchPathInfo.Location);
                        }
                        break;
                    case SKTouchAction.Released:
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            completedPaths.Add(inProgressPaths[fingerTouchPathInfo.Id]);
                            inProgressPaths.Remove(fingerTouchPathInfo.Id);
                            _isFingerPrinted = true;
                        }
                        break;
                    case SKTouchAction.Cancelled:
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPaths.Remove(fingerTouchPathInfo.Id);
                        }
                        break;
                    case SKTouchAction.Entered:
                        break;
                    case SKTouchAction.Exited:
                        break;
                }
                // Marking the event handled lets the canvas keep delivering the Moved and Released
                // events of the same touch.
                fingerTouchPathInfo.Handled = true;
            }
        }
        #endregion

        #region Pick Answer
        public IEnumerable<string> PickValue
        {
            get { return _pickValue; }
            set { SetProperty(ref _pickValue, value); }
        }

        public bool PickerEnable
        {
            get { return _pickerEnable; }
            set { SetProperty(ref _pickerEnable, value); }
        }
        
        /// <summary>
        /// Used only for pick questions; for any other type the value is not even stored. A null
        /// arriving while the question has a stored answer is ignored, so a picker reset cannot
        /// wipe a saved choice. Any other value is stored and validated.
        /// </summary>
        public string SelectedPickList
        {
            get
            {
                return _selectedPickList;
            }
            set
            {
                if (SelectedQuestion?.AnswerType == AnswerType.Pick)
                {
                    if (value == null)
                    {
                        if (SelectedQuestion?.SubmissionValue != null)
                            return;
                    }
                    SetProperty(ref _selectedPickList, value);
                    HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: _selectedPickList,
                    answerValidator: GetAnswerValidatorInstance());
                }
            }
        }

        #endregion

        #region Selection Answer
        public ObservableCollection<ListItem> ListItems
        {
            get { return _listItems; }
            set { SetProperty(ref _listItems, value); }

        }

        public ListItem SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public DelegateCommand<ItemTappedEventArgs> SelectionItemTapped
        {
            get
            {
                return _selectionItemTapped ?? (_selectionItemTapped = new DelegateCommand<ItemTappedEventArgs>(OnSelectionItemTapped));
            }
        }

        /// <summary>
        /// Recounts the ticked items, then toggles the tapped item. Ticking is refused when it
        /// would exceed MaxSelections: with a maximum of 2 and two items ticked, a third tap leaves
        /// that item unticked. The answer is then rebuilt as the ticked names in list order. When
        /// nothing is ticked, the answer is reset instead of validated.
        /// </summary>
        private void OnSelectionItemTapped(ItemTappedEventArgs args)
        {
            var selectionconfig = (SelectionConfig)SelectedQuestion.AnswerConfig;
            // Recounting from the list on every tap keeps CurrentSelections in step with the items
            // even if the config's earlier count is stale.
            selectionconfig.CurrentSelections = ListItems.Where(item => item.IsSelected).Select(item => item.Name).Count();

            if (!SelectedItem.IsSelected)
            {
                if (!selectionconfig.MaxSelections.HasValue || (selectionconfig.CurrentSelections + 1) <= selectionconfig.MaxSelections)
                {
                    SelectedItem.IsSelected = true;
                    SelectedItem.CheckboxIcon = "icon-checkmark-circle";
                    selectionconfig.CurrentSelections++;
                }
            }
            else
            {
                SelectedItem.IsSelected = false;
                SelectedItem.CheckboxIcon = "icon-radio-unchecked";
                selectionconfig.CurrentSelections--;
            }

            var submissionvalue = ListItems.Where(item => item.IsSelected).Select(item => item.Name).ToArray();
            if (submissionvalue.Count() == 0)
            {
                ResetMultiListAnswer();
            }
            else
            {
                HandleAnswerUpdate(
                    previousAnswer: SelectedQuestion.SubmissionValue,
                    newAnswer: submissionvalue,
                    answerValidator: GetAnswerValidatorInstance());
            }
        }

        /// <summary>
        /// Clears both answer fields and marks the question dirty and valid, so DeepSaveAnswers
        /// saves the empty selection.
        /// </summary>
        private void ResetMultiListAnswer()
        {
            SelectedQuestion.TempAnswer = null;
            SelectedQuestion.SubmissionValue = null;
            SelectedQuestion.AnswerIsDirty = true;
            SelectedQuestion.AnswerIsValid = true;
            EnableClearButton();
        }

        #endregion

        #region Signature Answer
        public DelegateCommand<SKPaintSurfaceEventArgs> PaintSignatureCommand
        {
            get { return _paintSignatureCommand = _paintSignatureCommand ?? new DelegateCommand<SKPaintSurfaceEventArgs>(DrawSignature); }
        }

        public bool IsSignatureNotFitted
        {
            get => _isSignatureNotFitted;
            set => SetProperty(ref _isSignatureNotFitted, value);
        }

        /// <summary>
        /// Drops all signature strokes and the redo stack. The caller passes true when a signature
        /// is stored, which sets _initSignature so the next paint redraws it. With false it sets
        /// _isClearSignature so the next paint starts from a blank canvas.
        /// </summary>
        private void SetupSignatureInfo(bool isSwipe = false)
        {
            _signatureInProgressPath.Clear();
            _signatureCompletedPath.Clear();
            _deletedSignatureCompletedPath.Clear();
            if (!isSwipe)
            {
                _isClearSignature = true;
            }
            else
            {
                _initSignature = true;
            }
            if (SelectedQuestion.SignatureCanvas != null)
            {
                SelectedQuestion.SignatureCanvas.InvalidateSurface();
            }
        }

        /// <summary>
        /// Paint handler for signatures. It draws the stored signature if requested and wipes the
        /// canvas if a clear is pending. It then draws the strokes and updates the undo and redo
        /// buttons. After a finished stroke or an undo or redo, it saves a snapshot encoded by
        /// Encode() with no arguments, which produces PNG, and re-enables swiping.
        /// </summary>
        private void DrawSignature(SKPaintSurfaceEventArgs canvasView)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Sig)
            {
                return;
            }
            SKCanvas canvas = canvasView.Surface.Canvas;
            DrawExistingSignature(canvasView);

            // The clear runs after DrawExistingSignature, so a pending clear also removes a
            // background that was just redrawn.
            if (_isClearSignature)
            {
                canvas.Clear();
                IsSwipeEnabled = true;
                _isClearSignature = false;
            }
            // draw the pressed finger
            DrawsignaturePath(canvas);
            EnableRedoUndoVisibility();
            if (_isFingerPrinted || _isNewSignature)
            {
                _signatureImage = canvasView.Surface.Snapshot();
                StoreImageDataIntoSubmissionValue(_signatureImage.Encode().ToArray());
                _isNewSignature = false;
                _isFingerPrinted = false;
                IsSwipeEnabled = true;
            }
        }

        /// <summary>
        /// Runs only while _initSignature is set, and resets the flag before checking the answer,
        /// so a value that is not Base64 is not checked again on every paint. A valid stored image
        /// is resized to fill the canvas and drawn at the origin.
        /// </summary>
        private void DrawExistingSignature(SKPaintSurfaceEventArgs canvasView)
        {
            if (!_initSignature)
            {
                return;
            }
            canvasView.Surface.Canvas.Clear();
            _initSignature = false;
                if (!_fileConverter.IsBase64((string)SelectedQuestion.SubmissionValue, _loggingService))
                {
                    return;
                }
                var originalImage =
                    _fileConverter.ConvertString64ToSKBitmap((string)SelectedQuestion.SubmissionValue);
                SKBitmap resized = originalImage.Resize(canvasView.Info, SKBitmapResizeMethod.Box);

                canvasView.Surface.Canvas.DrawBitmap(resized, 0, 0);
        }

        /// <summary>
        /// Signature strokes are black and 2 pixels wide, finished ones first and the in-progress
        /// ones on top.
        /// </summary>
        private void DrawsignaturePath(SKCanvas canvas)
        {
            var paint = new SKPaint
            {
                Color = Color.Black.ToSKColor(),
                Style = SKPaintStyle.Stroke,
                FilterQuality = SKFilterQuality.High,
                StrokeWidth = 2
            };

            foreach (var path in _signatureCompletedPath)
            {
                canvas.DrawPath(path, paint);
            }

            foreach (var path in _signatureInProgressPath.Values)
            {
                canvas.DrawPath(path, paint);
            }
        }
        public DelegateCommand<SKTouchEventArgs> TouchSigatureCommand {
            get {
                return _touchSigatureCommand = _touchSigatureCommand ?? new DelegateCommand<SKTouchEventArgs>(OnTouchSignature);
            }
        }

        /// <summary>
        /// Same touch state machine as FingerPaint, but on the signature dictionaries. It shares
        /// _isFingerPrinted, which DrawSignature reads to trigger the save.
        /// </summary>
        private void OnTouchSignature(SKTouchEventArgs fingerTouchPathInfo)
        {
            IsSwipeEnabled = false;
            var inProgressPath = new SKPath
            {
                FillType = SKPathFillType.EvenOdd
            };
            if (fingerTouchPathInfo != null)
            {
                switch (fingerTouchPathInfo.ActionType)
                {
                    case SKTouchAction.Pressed:
                        if (!_signatureInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPath.MoveTo(fingerTouchPathInfo.Location);
                            _signatureInProgressPath.Add(fingerTouchPathInfo.Id, inProgressPath);
                        }
                        break;
                    case SKTouchAction.Moved:
                        if (_signatureInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPath = _signatureInProgressPath[fingerTouchPathInfo.Id];
                            inProgressPath.LineTo(fingerTouchPathInfo.Location);
                        }
                        break;
                    case SKTouchAction.Released:
                        if (_signatureInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            _signatureCompletedPath.Add(_signatureInProgressPath[fingerTouchPathInfo.Id]);
                            _signatureInProgressPath.Remove(fingerTouchPathInfo.Id);
                            _isFingerPrinted = true;
                        }
                        break;
                    case SKTouchAction.Cancelled:
                        if (_signatureInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            _signatureInProgressPath.Remove(fingerTouchPathInfo.Id);
                        }
                        break;
                    case SKTouchAction.Entered:
                        break;
                    case SKTouchAction.Exited:
                        break;
                }
                fingerTouchPathInfo.Handled = true;
            }
        }

        #endregion

        #region Decimal Answer
        /// <summary>
        /// Validates a decimal edit, using the stored answer as the previous value. An empty field
        /// only hides the icon. An invalid value that also fails the pattern has its last character
        /// removed by reassigning DecimalValue, which runs this method again on the shorter text.
        /// "12.345" becomes "12.34". The pattern allows an optional minus, digits, an optional
        /// point and at most two decimals, so "-" on its own is kept.
        /// </summary>
        private void OnDecimalChange(
            object oldTextValue,
            string newTextValue)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Dec2)
            {
                return;
            }
            HandleAnswerUpdate(
                previousAnswer: oldTextValue,
                newAnswer: newTextValue,
                answerValidator: GetAnswerValidatorInstance());

            if (string.IsNullOrEmpty(DecimalValue))
            {
                IsDecValidTextColor = "#00FFFFFF";
                return;
            }
            else if (!SelectedQuestion.AnswerIsValid 
                     && !Regex.IsMatch(DecimalValue, @"^\-?\d*\.?\d?\d?$"))
            {
                // Removing the only character leaves null, not an empty string.
                DecimalValue = DecimalValue.Length > 1 ? DecimalValue.Remove(DecimalValue.Length - 1) : null;
            }
            SetupDecValidTextAndColor();
        }

        /// <summary>
        /// An untouched, non-empty stored answer always shows as valid. Otherwise the icon follows
        /// AnswerIsValid from the last HandleAnswerUpdate.
        /// </summary>
        private void SetupDecValidTextAndColor()
        {
            if (!SelectedQuestion.AnswerIsDirty && !string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue))
            {
                SetValidDecTextAndColor();
            }
            else
            {
                if (!SelectedQuestion.AnswerIsValid)
                {
                    SetInvalidDecTextAndColor();
                }
                else
                {
                    SetValidDecTextAndColor();
                }
            }
        }

        private void SetInvalidDecTextAndColor()
        {
            IsDecValidTextColor = "#F51111";
            IsDecValidText = "\uE36B";
        }

        private void SetValidDecTextAndColor()
        {
            IsDecValidTextColor = "#22B80E";
            IsDecValidText = "\uE370";
        }

        public string DecimalPlaceholder
        {
            get { return _decimalPlaceholder; }
            set { SetProperty(ref _decimalPlaceholder, value); }
        }
        
        /// <summary>
        /// This property is to set the Decimal Value from the Decimal Textentry
        /// </summary>
        public string DecimalValue
        {
            get { return _decimalValue; }
            set
            {
                SetProperty(ref _decimalValue, value);
                // The stored SubmissionValue, not the previous text in the field, is passed as the
                // earlier answer.
                if (SelectedQuestion != null) OnDecimalChange(SelectedQuestion.SubmissionValue, _decimalValue);
            }
        }

        public string IsDecValidTextColor
        {
            get { return _isDecValidTextColor; }
            set { SetProperty(ref _isDecValidTextColor, value); }
        }
        public string IsDecValidText
        {
            get { return _isDecValidText; }
            set { SetProperty(ref _isDecValidText, value); }
        }
        #endregion

        #region Telephone Answer
        public string TelephoneValue
        {
            get { return _telephoneValue; }
            set
            {
                // Null or empty input updates the field but not the answer, so the answer cannot
                // be cleared through this setter. Clearing goes through ClearAnswer.
                SetProperty(ref _telephoneValue, value);
                if (!string.IsNullOrEmpty(value))
                {
                    OnTelephoneChanged(SelectedQuestion.SubmissionValue, _telephoneValue);
                }
            }
        }

        public int TelephoneMaxLength
        {
            get { return _telephoneMaxLength; }
            set { SetProperty(ref _telephoneMaxLength, value); }
        }

        /// <summary>
        /// Validates telephone edits against the stored answer and then may revert the field
        /// through SetTelephoneValue.
        /// </summary>
        private void OnTelephoneChanged(
            object oldTextValue,
            object newTextValue)
        {
            if (SelectedQuestion.AnswerType != AnswerType.Telephone)
            {
                return;
            }

            HandleAnswerUpdate(
                previousAnswer: oldTextValue,
                newAnswer: newTextValue,
                answerValidator: GetAnswerValidatorInstance());

            SetTelephoneValue();
        }

        /// <summary>
        /// After an invalid non-empty entry, the backing field is set back to the stored
        /// SubmissionValue. It is written directly, so no PropertyChanged is raised and the setter
        /// does not run again.
        /// </summary>
        private void SetTelephoneValue()
        {
            if (!SelectedQuestion.AnswerIsValid && !string.IsNullOrEmpty(TelephoneValue)) 
            {
                _telephoneValue = _telephoneValue.Length > 0 ? (string)SelectedQuestion.SubmissionValue : null;
            }
        }
        #endregion

        #region Postcode Answer
        public string PostcodeValue
        {
            get { return _postcodeValue; }
            set
            {
                SetProperty(ref _postcodeValue, value);
                SetPostcode();
            }
        }

        public int PostcodeMaxLength
        {
            get { return _postcodeMaxLength; }
            set { SetProperty(ref _postcodeMaxLength, value); }
        }

        /// <summary>
        /// Validates postcode edits against the stored answer. After an invalid entry, when the
        /// field and TempAnswer are both non-empty, the backing field is set back to the stored
        /// answer. A single-character entry becomes null. Like the telephone case, it writes the
        /// field directly without notification.
        /// </summary>
        private void SetPostcode()
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Postcode)
            {
                return;
            }

            HandleAnswerUpdate(
                previousAnswer: SelectedQuestion.SubmissionValue,
                newAnswer: _postcodeValue,
                answerValidator: GetAnswerValidatorInstance());

            if (!SelectedQuestion.AnswerIsValid && !string.IsNullOrEmpty(PostcodeValue) && !string.IsNullOrEmpty((string)SelectedQuestion.TempAnswer))
            {
                _postcodeValue = _postcodeValue.Length > 1 ? (string)SelectedQuestion.SubmissionValue : null;
            } 
        }
        #endregion

        #region Email Answer
        public string EmailAddressValue
        {
            get { return _emailAddressValue; }
            set
            {
                SetProperty(ref _emailAddressValue, value);
                OnEmailAddressChange(_emailAddressValue);
            }
        }

        public string IsEmailAddressValidColor
        {
            get { return _isEmailAddressValidColor; }
            set { SetProperty(ref _isEmailAddressValidColor, value); }
        }

        public string IsEmailAddressValidText
        {
            get { return _isEmailAddressValidText; }
            set { SetProperty(ref _isEmailAddressValidText, value); }
        }
        /// <summary>
        /// Validates email edits against the stored answer. An empty field hides the icon; anything
        /// else gets a red or green icon.
        /// </summary>
        private void OnEmailAddressChange(string emailAddress)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Email)
            {
                return;
            }

            HandleAnswerUpdate(
                previousAnswer: SelectedQuestion.SubmissionValue,
                newAnswer: emailAddress,
                answerValidator: GetAnswerValidatorInstance());

            if (string.IsNullOrEmpty(EmailAddressValue))
            {
                IsEmailAddressValidColor = "#00FFFFFF";
            }
            else 
            {
                SetupIsValidEmailTextAndColor();
            }
        }

        /// <summary>
        /// An untouched, non-empty stored email shows as valid. Otherwise the icon follows
        /// AnswerIsValid.
        /// </summary>
        private void SetupIsValidEmailTextAndColor()
        {
            if (!SelectedQuestion.AnswerIsDirty && !string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue))
            {
                SetValidEmailAddress();
            }
            else
            {
                if (SelectedQuestion.AnswerIsValid)
                {
                    SetValidEmailAddress();
                }
                else
                {
                    SetInvalidEmailAddress();
                }
            }
        }

        private void SetInvalidEmailAddress()
        {
            IsEmailAddressValidColor = "#F51111";
            IsEmailAddressValidText = "\uE36B";
        }

        private void SetValidEmailAddress()
        {
            IsEmailAddressValidColor = "#22B80E";
            IsEmailAddressValidText = "\uE370";
        }
        #endregion

        #region Integer Answer
        public string IntValue
        {
            get { return _intValue; }
            set
            {
                SetProperty(ref _intValue, value);
                OnIntChange(SelectedQuestion?.SubmissionValue, _intValue);
            }
        } 

        public string IntPlaceHolderText
        {
            get { return _intPlaceHolderText; }
            set { SetProperty(ref _intPlaceHolderText, value); }
        }

        public string IsIntValidTextColor
        {
            get { return _isIntValidTextColor; }
            set { SetProperty(ref _isIntValidTextColor, value); }
        }
        public string IsIntValidText
        {
            get { return _isIntValidText; }
            set { SetProperty(ref _isIntValidText, value); }
        }

        /// <summary>
        /// Integer counterpart of OnDecimalChange. An invalid value that fails the
        /// optional-minus-then-digits pattern loses its last character through the IntValue setter,
        /// which runs this method again: "12a" becomes "12". An empty field only hides the icon.
        /// </summary>
        private void OnIntChange(object oldTextValue, object newTextValue)
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Int)
            {
                return;
            }
            HandleAnswerUpdate(
                previousAnswer: oldTextValue,
                newAnswer: newTextValue,
                answerValidator: GetAnswerValidatorInstance());

            if (string.IsNullOrEmpty(IntValue))
            {
                IsIntValidTextColor = "#00FFFFFF";
                return;
            }
            else if (!SelectedQuestion.AnswerIsValid && !Regex.IsMatch(_intValue, @"^\-?\d*$"))
            {
                IntValue = IntValue.Length > 1 ? IntValue.Remove(_intValue.Length - 1) : null;
            }
            SetupIntValidTextAndColor();
        }

        /// <summary>
        /// An untouched, non-empty stored integer shows as valid. Otherwise the icon follows
        /// AnswerIsValid.
        /// </summary>
        private void SetupIntValidTextAndColor()
        {
            if (!SelectedQuestion.AnswerIsDirty && !string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue))
            {
                SetValidIntTextAndColor();
            }
            else
            {
                if (!SelectedQuestion.AnswerIsValid)
                {
                    SetInvalidIntTextAndColor();
                }
                else
                {
                    SetValidIntTextAndColor();
                }
            }
        }

        private void SetInvalidIntTextAndColor()
        {
            IsIntValidTextColor = "#F51111";
            IsIntValidText = "\uE36B";
        }

        private void SetValidIntTextAndColor()
        {
            IsIntValidTextColor = "#22B80E";
            IsIntValidText = "\uE370";
        }
        #endregion

        #region Photo Answer
        public DelegateCommand<SKPaintSurfaceEventArgs> PaintPhotoCommand {
            get {
                return _paintPhotoCommand = _paintPhotoCommand ?? new DelegateCommand<SKPaintSurfaceEventArgs>(PaintPhoto);
            }
        }

        /// <summary>
        /// Paint handler for photo questions. It draws nothing until _fileBytes holds a photo. The
        /// photo is decoded through a Base64 round trip and stretched to the canvas size. Strokes
        /// are drawn on top and the undo and redo buttons updated. After a finished stroke or a
        /// newly taken photo, the snapshot is saved as the answer. Any exception is logged and
        /// shown in an alert, which is why the handler is async.
        /// </summary>
        private async void PaintPhoto(SKPaintSurfaceEventArgs args)
        {
            
            try
            {
                if (_fileBytes == null || !_fileBytes.Any())
                {
                    return;
                }

                string imageBase64 = Convert.ToBase64String(_fileBytes);
                var originalImage = _fileConverter.ConvertString64ToSKBitmap(imageBase64);

                var canvas = args.Surface.Canvas;
                var imageinfo = args.Info;
                var newsize = new SKImageInfo()
                {
                    Width = imageinfo.Width,
                    Height = imageinfo.Height,
                    ColorType = imageinfo.ColorType,
                    AlphaType = imageinfo.AlphaType,
                    ColorSpace = imageinfo.ColorSpace
                };
                var resized = originalImage.Resize(newsize, SKBitmapResizeMethod.Lanczos3);

                canvas.DrawBitmap(resized, 0, 0);
                // The temporary bitmaps are disposed right after drawing, so each paint decodes
                // the photo again from _fileBytes.
                resized?.Dispose();
                originalImage?.Dispose();

                DrawphotoPath(canvas);
                EnableRedoUndoVisibility();

                if (_isPhotoDrawFinish || _initPhoto)
                {
                    var image = args.Surface.Snapshot();
                    StoreImageDataIntoSubmissionValue(image.Encode().ToArray());
                    _isPhotoDrawFinish = false;
                    _initPhoto = false;
                    IsSwipeEnabled = true;
                }
            }
            catch (Exception ex)
            {
                _loggingService.Trace("Error occured on photo question" + ex.Message);
                _loggingService.Debug("Error occured on photo question" + ex.Message);

                // Wraps the exception in an OperationDetail, which is the form the alert service's
                // error display expects.
                OperationDetail opDetail = new OperationDetail(999, ex, "");
                await _alertService.DisplayAlertUsingErrorInfo(opDetail);
            }
        }

        /// <summary>
        /// Prepares a photo question when it becomes current. It clears all strokes and the
        /// previous photo bytes. A stored answer that still has its PhotoAnswer bytes hides the
        /// camera button and redraws the photo. A stored answer without bytes, or no answer at all,
        /// shows the camera button.
        /// </summary>
        private void SetPhoto()
        {
            if (SelectedQuestion?.AnswerType != AnswerType.Photo)
            {
                return;
            }
            _photoCompletedPath.Clear();
            _photoDeletedPath.Clear();
            _photoInProgressPath.Clear();
            _fileBytes = null;
            if (SelectedQuestion?.SubmissionValue != null)
            {
                ShowCamera = false;
                if (SelectedQuestion.PhotoAnswer != null)
                {
                    _fileBytes = SelectedQuestion.PhotoAnswer;
                    if (SelectedQuestion.PhotoCanvas != null)
                    {
                        SelectedQuestion.PhotoCanvas.InvalidateSurface();
                    }
                }
                else
                {
                    ShowCamera = true;
                }
            }
            else
            {
                ShowCamera = true;
            }
        }

        /// <summary>
        /// Photo strokes are black and 2 pixels wide, finished ones first and in-progress ones on
        /// top.
        /// </summary>
        private void DrawphotoPath(SKCanvas canvas)
        {
            var paint = new SKPaint
            {
                Color = Color.Black.ToSKColor(),
                Style = SKPaintStyle.Stroke,
                FilterQuality = SKFilterQuality.High,
                StrokeWidth = 2
            };

            foreach (var path in _photoCompletedPath)
            {
                canvas.DrawPath(path, paint);
            }

            foreach (var path in _photoInProgressPath.Values)
            {
                canvas.DrawPath(path, paint);
            }
        }

        public DelegateCommand<SKTouchEventArgs> TouchPhotoCommand {
            get{
                return _touchPhotoCommand = _touchPhotoCommand ?? new DelegateCommand<SKTouchEventArgs>(TouchPhoto);
            }
        }

        /// <summary>
        /// Same touch state machine as FingerPaint, on the photo dictionaries. A released stroke
        /// sets _isPhotoDrawFinish, which makes the next PaintPhoto save.
        /// </summary>
        private void TouchPhoto(SKTouchEventArgs fingerTouchPathInfo)
        {
            IsSwipeEnabled = false;
            var inProgressPath = new SKPath
            {
                FillType = SKPathFillType.EvenOdd
            };
            if (fingerTouchPathInfo != null)
            {
                switch (fingerTouchPathInfo.ActionType)
                {
                    case SKTouchAction.Pressed:
                        if (!_photoInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                        inProgressPath.MoveTo(fingerTouchPathInfo.Location);
                            _photoInProgressPath.Add(fingerTouchPathInfo.Id, inProgressPath);
                        }
                        break;
                    case SKTouchAction.Moved:
                        if (_photoInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPath = _photoInProgressPath[fingerTouchPathInfo.Id];
                            inProgressPath.LineTo(fingerTouchPathInfo.Location);
                        }
                        break;
                    case SKTouchAction.Released:
                        if (_photoInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            _photoCompletedPath.Add(_photoInProgressPath[fingerTouchPathInfo.Id]);
                            _photoInProgressPath.Remove(fingerTouchPathInfo.Id);
                            _isPhotoDrawFinish = true;
                        }
                        break;
                    case SKTouchAction.Cancelled:
                        if (_photoInProgressPath.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            _photoInProgressPath.Remove(fingerTouchPathInfo.Id);
                        }
                        break;
                    case SKTouchAction.Entered:
                        break;
                    case SKTouchAction.Exited:
                        break;
                }
                fingerTouchPathInfo.Handled = true;
            }
        }

        public bool ShowCamera
        {
            get { return _showCamera; }
            set { SetProperty(ref _showCamera, value); }
        }
        public DelegateCommand TakePhotoCommand {
            get {
                return _takePhotoCommand = _takePhotoCommand ?? new DelegateCommand(TakePhoto);
            }
        }

        /// <summary>
        /// Opens the camera with settings built from the question text and the "form_photos" folder
        /// name. An empty path in the result leaves everything unchanged. A photo's bytes become
        /// the canvas background and the camera button is hidden. Old strokes are discarded, and
        /// _initPhoto is set so the first paint saves the new photo. Only on iOS is the canvas
        /// invalidated here.
        /// </summary>
        private async void TakePhoto()
        {
            var questionName = SelectedQuestion.QuestionText;
            var fileInfo = await _mediaService.TakePhoto(_cameraOptionsService.GetPhotosSettings(questionName), "form_photos");
            if (!string.IsNullOrEmpty(fileInfo.Item1))
            {
                _fileBytes = await _fileConverter.FileToByteArrayAsync(fileInfo.Item1);
                ShowCamera = false;
                _photoCompletedPath?.Clear();
                _photoInProgressPath?.Clear();
                _photoDeletedPath?.Clear();
                _initPhoto = true;

                if (_device.RuntimePlatform == _device.iOS)
                {
                    SelectedQuestion.PhotoCanvas.InvalidateSurface();
                }
            }
        }
        #endregion

        /// <summary>
        /// Touch handlers set this false so drawing does not move the carousel. A paint that saves,
        /// a background redraw and a question change set it back to true.
        /// </summary>
        public bool IsSwipeEnabled
        {
            get { return _isSwipeEnabled; }
            set { SetProperty(ref _isSwipeEnabled, value); }
        }

        /// <summary>
        /// Saves every question that is dirty and valid, updates their statuses and the summary,
        /// then resets their flags. The filter is a deferred query that runs again on each Count
        /// and foreach. The reset therefore has to come last: once the flags are false, the query
        /// returns nothing.
        /// </summary>
        private void DeepSaveAnswers()
        {
            IEnumerable<QuestionItem> newlyAnsweredQuestionItems =
                QuestionItems.Where(qi => qi.AnswerIsDirty &&
                                          qi.AnswerIsValid);

            if (newlyAnsweredQuestionItems != null && newlyAnsweredQuestionItems.Count() > 0)
            {
                _saveFormSubmissionWorkflow.SaveAnswersToCache(
                    newlyAnsweredQuestionItems,
                    Form.FormSubmission,
                    Form.LocationType);

                foreach (QuestionItem answerItem in newlyAnsweredQuestionItems)
                {
                    answerItem.UpdateQuestionStatus();
                }

                UpdateFormSummary();

                ResetQuestionItems(newlyAnsweredQuestionItems);
            }
        }
        
        /// <summary>
        /// Sets both flags to false so the saved questions are skipped by later saves until they
        /// are edited again.
        /// </summary>
        private void ResetQuestionItems(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems)
        {
            foreach (var answerItem in newlyAnsweredQuestionItems)
            {
                if (answerItem != null)
                {
                    answerItem.AnswerIsDirty = false;
                    answerItem.AnswerIsValid = false;
                }
            }
        }
        
        /// <summary>
        /// Shared by every answer type. Dirtiness is sticky: IsDirty is asked only while the
        /// question is clean, and stays true until DeepSaveAnswers resets it. Once dirty, every
        /// edit is validated again. Only a valid answer replaces TempAnswer and updates the clear
        /// button. Example: an edit the validator rejects sets AnswerIsValid to false and leaves
        /// TempAnswer as it was, so a swipe does not save it. The next valid edit becomes
        /// TempAnswer and is saved at the next DeepSaveAnswers.
        /// </summary>
        private void HandleAnswerUpdate(
            object previousAnswer,
            object newAnswer,
            IAnswerValidator answerValidator)
        {
            // SelectedQuestion is recomputed from Position on every access, so it is read once
            // here.
            var selectedQuestionItem = SelectedQuestion;
            
            
            
            if (!selectedQuestionItem.AnswerIsDirty)
            {
                selectedQuestionItem.AnswerIsDirty =
                    answerValidator.IsDirty(
                        previousAnswer: previousAnswer,
                        currentAnswer: newAnswer);
            }

            if (selectedQuestionItem.AnswerIsDirty)
            {
                selectedQuestionItem.AnswerIsValid =
                    answerValidator.IsValid(
                        previousAnswer: previousAnswer,
                        currentAnswer: newAnswer,
                        answerConfig: selectedQuestionItem.AnswerConfig);

                if (selectedQuestionItem.AnswerIsValid)
                {
                    selectedQuestionItem.TempAnswer = newAnswer;
                    EnableClearButton();
                }
            }
        }

        public string QuestionAnswerPageTitle
        {
            get { return _questionAnswerPageTitle; }
            set { SetProperty(ref _questionAnswerPageTitle, value); }
        }

        public IList<QuestionItem> QuestionItems
        {
            get { return _questionItems; }
            set { SetProperty(ref _questionItems, value); }
        }

        public string QuestionPositionText
        {
            get { return _questionPositionText; }
            set { SetProperty(ref _questionPositionText, value); }
        }

        /// <summary>
        /// The setup runs after every assignment, even when the value has not changed, so assigning
        /// the same position reloads that question's values. -1 means no selected item and skips
        /// the setup.
        /// </summary>
        public int Position
        {
            get { return _position; }

            set
            {
                SetProperty(ref _position, value);

                if (value > -1 && QuestionItems != null)
                {
                    SetupSelectedPositionInfo();
                }
            }
        }

        /// <summary>
        /// Order matters. The not-applicable step must run first, because it nulls an N/A
        /// question's SubmissionValue before the values are loaded into the page.
        /// </summary>
        private void SetupSelectedPositionInfo()
        {
            SetNotApplicableVisibility();
            SetQuestionPositionText();
            SetSelectedQuestionValue();
            SetSection();
            SetupRedoUndoVisibility();
            SetFocusElement();
        }

        /// <summary>
        /// The N/A button is shown only when the question is not already N/A and the form's
        /// allowNotApplicable is true. An N/A question has its stored value removed.
        /// </summary>
        private void SetNotApplicableVisibility()
        {
            NotApplicableVisibility = (SelectedQuestion.NotApplicable == false && Form.allowNotApplicable == true);
            if (SelectedQuestion.NotApplicable)
            {
                SelectedQuestion.SubmissionValue = null;
            }
        }

        /// <summary>
        /// A question change hides both buttons and empties the redo stacks of all three drawing
        /// types, so redo never carries strokes across questions.
        /// </summary>
        private void SetupRedoUndoVisibility()
        {
            UndoVisibility = false;
            RedoVisibility = false;
            _deletedSignatureCompletedPath?.Clear();
            deletedCompletedPaths?.Clear();
            _photoDeletedPath?.Clear();
        }

        /// <summary>
        /// Loads the selected question's stored answer into the properties for its type. Many of
        /// these assignments go through setters that run their change handlers, which compare the
        /// stored answer with itself. The page title follows the question text, and swiping is
        /// enabled for every type.
        /// </summary>
        private void SetSelectedQuestionValue()
        {
            switch (SelectedQuestion?.AnswerType)
            {
                case AnswerType.Bool:
                    var boolValue = (bool?)SelectedQuestion.SubmissionValue;
                    SetBoolButtonColours(boolValue);
                    break;
                case AnswerType.Date:
                    // A stored string is parsed and a stored DateTime is used as is. With nothing
                    // stored, the current local time is shown.
                    DateTimeValue = SelectedQuestion?.SubmissionValue is string ?
                            DateTime.Parse((string)SelectedQuestion?.SubmissionValue)
                        :
                            (DateTime?) SelectedQuestion?.SubmissionValue ?? DateTime.UtcNow.ToLocalTime();

                    if (SelectedQuestion?.SubmissionValue != null)
                    {
                        DateFormat = "dd-MM-yyyy";
                        IsDateTimeValidText = "\uE370";
                        IsDateTimeValidColor = "#22B80E";
                    }
                    else
                    {
                        // Every character in this format is escaped, so the picker shows the
                        // literal text dd-mm-yyyy instead of a date when nothing is stored.
                        DateFormat = "\\d\\d-\\m\\m-\\y\\y\\y\\y";
                        IsDateTimeValidColor = "#00FFFFFF";
                    }

                    var dateConfig = (DateConfig)SelectedQuestion?.AnswerConfig;

                    AllowTimeEntry = dateConfig != null && dateConfig.AllowTimeEntry;

                    if (AllowTimeEntry)
                    {
                        // With no stored answer the time picker shows dashes instead of a time.
                        TimeFormat = SelectedQuestion?.SubmissionValue != null ? "HH:mm" : "- -:- -";
                        // The time comes from DateTimeValue, which the branch above has already
                        // built from either a string or a DateTime stored value.
                        TimeValue = SelectedQuestion?.SubmissionValue != null ? DateTimeValue.TimeOfDay : DateTime.UtcNow.ToLocalTime().TimeOfDay;
                    }
                    break;
                case AnswerType.Dec2:
                    SetDecimalUILayout();
                    break;
                case AnswerType.Email:
                    EmailAddressValue = SelectedQuestion?.AnswerType == AnswerType.Email
                        ? SelectedQuestion?.SubmissionValue?.ToString()
                        : null;
                    IsEmailAddressValidColor =
                        SelectedQuestion?.SubmissionValue != null ? "#22B80E" : "#00FFFFFF";
                    break;
                case AnswerType.Telephone:
                    TelephoneValue = SelectedQuestion?.AnswerType == AnswerType.Telephone
                    ? SelectedQuestion?.SubmissionValue?.ToString()
                    : null;
                    break;
                case AnswerType.Postcode:
                    PostcodeValue = SelectedQuestion?.AnswerType == AnswerType.Postcode
                    ? SelectedQuestion?.SubmissionValue?.ToString()
                    : null;
                    break;

                case AnswerType.Template:
                    SetupTemplateInfo();
                    break;
                case AnswerType.Int:
                    SetIntUILayout();
                    break;
                case AnswerType.Pick:
                    var pickConfig = (PickConfig)SelectedQuestion?.AnswerConfig;
                    PickValue = SelectedQuestion?.AnswerType == AnswerType.Pick
                    ? pickConfig.Picklist
                    : null;
                    // When nothing is stored, the null passes the setter's guard and clears the
                    // previous question's selection.
                    SelectedPickList = SelectedQuestion?.AnswerType == AnswerType.Pick
                    ? SelectedQuestion.SubmissionValue?.ToString()
                    : null;
                    // The picker is disabled when the pick list is empty.
                    PickerEnable = (SelectedQuestion?.AnswerConfig is PickConfig) && pickConfig.Picklist.Any();

                    break;
                case AnswerType.Rating:
                    SetRatingUILayout();
                    break;
                case AnswerType.Text:
                    // The limit is set before TextValue, so the setter truncates and counts
                    // against this question's limit.
                    MaxTextLength = GetMaxTextLength(SelectedQuestion);
                    TextValue = SelectedQuestion?.AnswerType == AnswerType.Text
                              ? SelectedQuestion?.SubmissionValue?.ToString()
                              : null;

                    TextRemainLength = !string.IsNullOrEmpty(TextValue)
                               ? (MaxTextLength - TextValue?.Length).ToString()
                               : MaxTextLength.ToString();
                    var textConfig = (TextConfig)SelectedQuestion?.AnswerConfig;
                    // Builds the minimum-length prompt: with MinLength 3 the text is the
                    // translated prompt followed by "min : 3>". Without a TextConfig, only ">" is
                    // appended.
                    MinTextLength = _translator.GetValue("EnterTextPrompt") + " " + (textConfig != null ? "min : " + textConfig.MinLength + ">" : string.Empty + ">");
                    break;
                case AnswerType.Sig:
                    // A stored signature is redrawn on the next paint, and an empty one gives a
                    // blank canvas (see SetupSignatureInfo).
                    SetupSignatureInfo(isSwipe: SelectedQuestion?.SubmissionValue != null);
                    break;
                case AnswerType.Selection:
                    SetupSelectionList();
                    break;
                case AnswerType.Photo:
                    SetPhoto();
                    break;
            }
            QuestionAnswerPageTitle = SelectedQuestion?.QuestionText;
            IsSwipeEnabled = true;
        }
        
        /// <summary>
        /// Rebuilds the list from the config's pick list every time the question is shown, then
        /// ticks the saved choices.
        /// </summary>
        private void SetupSelectionList()
        {
            // load values
            var selectionConfig = (SelectionConfig)SelectedQuestion?.AnswerConfig;

            // setup picklist
            var items = CreateSelectionItemList(selectionConfig);
            ListItems = new ObservableCollection<ListItem>(items);
            SetSelectedItemsInList();
        }

        /// <summary>
        /// Ticks the choices of the saved answer: a string array as answered here, or a JSON array
        /// when the answer was read back from the cached submission.
        /// </summary>
        private void SetSelectedItemsInList()
        {
            // The cast to IEnumerable<object> accepts both string arrays and JSON arrays, and each
            // element becomes its ToString text. Any other value, or null, leaves every item
            // unticked.
            var submissionValue = (SelectedQuestion?.SubmissionValue as IEnumerable<object>)?.Select(value => value.ToString()).ToArray();
            StyleEachItem(submissionValue);
        }

        /// <summary>
        /// An item is ticked when its Name exactly equals one of the saved values. The comparison
        /// is case-sensitive.
        /// </summary>
        private void StyleEachItem(string[] submissionValue)
        {
            foreach (var item in ListItems)
            {
                item.IsSelected = submissionValue != null ? submissionValue.Contains(item.Name) : false;
                item.CheckboxIcon = submissionValue != null ? submissionValue.Contains(item.Name) ? "icon-checkmark-circle" : "icon-radio-unchecked" : "icon-radio-unchecked";
            }
        }

        /// <summary>
        /// Creates one unticked ListItem per pick list entry, in order. Duplicate entries become
        /// duplicate items.
        /// </summary>
        private IList<ListItem> CreateSelectionItemList(SelectionConfig selectionConfig)
        {
            var listitems = new List<ListItem>(selectionConfig.Picklist.Count());
            foreach (var item in selectionConfig.Picklist)
            {
                var list = new ListItem()
                {
                    Name = item,
                };
                listitems.Add(list);
            }
            return listitems;
        }

        /// <summary>
        /// Forces a fresh set of ten items so hiding done for an earlier question is undone. It
        /// then hides the items beyond MaxRating (5 when it is 0) and highlights the stored rating.
        /// MaxRating 7 hides items 7 to 9, and a stored 4 highlights the first four.
        /// </summary>
        private void SetRatingUILayout()
        {
            SetupRatingColor(true);
            var ratingConfig = (RatingConfig)SelectedQuestion?.AnswerConfig;
            if (ratingConfig != null)
            {
                SetVisibleRating(ratingConfig.MaxRating == 0 ? DEFAULT_RATING_SIZE : ratingConfig.MaxRating);
            }
            
            if (SelectedQuestion?.SubmissionValue == null)
            {
                RatingIconColor = "#00FFFFFF";
                SetRatingPositionColor(0);
            }
            else
            {
                RatingIconColor = "#22B80E";
                RatingIconText = "\uE370";
                SetRatingPositionColor(Convert.ToInt32(SelectedQuestion.SubmissionValue));
            }
        }

        private void SetIntUILayout()
        {

            // Goes through the IntValue setter, so OnIntChange runs with the stored value.
            IntValue = SelectedQuestion?.AnswerType == AnswerType.Int
                    ? SelectedQuestion?.SubmissionValue?.ToString()
                    : null;
            // Placeholder for Integer Entry
            var intconfig = (IntConfig)SelectedQuestion?.AnswerConfig;
            var min = intconfig?.MinInteger;
            var displayMinText = min != null ? "Min: " + min : string.Empty;
            var max = intconfig?.MaxInteger;
            // Builds the placeholder. Min 1 and max 10 give "Min: 1 Max: 10". Equal limits give
            // only the min part, and two null limits give an empty string. A null min with max 5
            // gives " Max: 5".
            var displayMaxText = min != max ? " Max: " + max : string.Empty;
            IntPlaceHolderText = displayMinText + displayMaxText;
            IsIntValidTextColor =
                        SelectedQuestion?.SubmissionValue != null ? "#22B80E" : "#00FFFFFF";
        }

        private void SetDecimalUILayout()
        {
            // Goes through the DecimalValue setter, so OnDecimalChange runs with the stored value.
            DecimalValue = SelectedQuestion?.AnswerType == AnswerType.Dec2
                    ? SelectedQuestion?.SubmissionValue?.ToString()
                    : null;
            // Placeholder for Decimal Entry
            var decimalconfig = (DecimalConfig)SelectedQuestion?.AnswerConfig;
            var displayMinText = decimalconfig != null ? "Min : " + decimalconfig.MinDouble : string.Empty;
            // The max part is added only when MaxDouble is greater than MinDouble: 0 and 0 give
            // just "Min : 0".
            var displayMaxText = decimalconfig != null && decimalconfig.MaxDouble > decimalconfig.MinDouble ? " Max : " + decimalconfig.MaxDouble : string.Empty;
            DecimalPlaceholder = displayMinText + displayMaxText;
            IsDecValidTextColor =
                SelectedQuestion?.SubmissionValue != null
                    ? "#22B80E"
                    : "#00FFFFFF";
        }

        /// <summary>
        /// Only the keyboard-entry types get focus on their entry element. Drawing, date, pick,
        /// rating and selection questions are left alone.
        /// </summary>
        private void SetFocusElement()
        {
            switch (SelectedQuestion?.AnswerType)
            {
                case AnswerType.Text:
                case AnswerType.Dec2:
                case AnswerType.Email:
                case AnswerType.Int:
                case AnswerType.Postcode:
                case AnswerType.Telephone:
                    AutoFocusHelper.SetFocusElement(SelectedQuestion.AnswerType, SelectedQuestion.Element);
                    break;
            }
        }

        /// <summary>
        /// Returns a new validator on each call. The time flag overrides the answer type.
        /// Signatures share the template validator, and any type not listed, including no question,
        /// falls back to TextValidator.
        /// </summary>
        private IAnswerValidator GetAnswerValidatorInstance(bool IsTimeValidator = false)
        {
            if (IsTimeValidator)
            {
                return new TimeValidator();
            }

            switch (SelectedQuestion?.AnswerType)
            {
                case AnswerType.Bool:
                    return new BoolValidator();
                case AnswerType.Text:
                    return new TextValidator();
                case AnswerType.Rating:
                    return new RatingValidator();
                case AnswerType.Dec2:
                    return new DecimalValidator();
                case AnswerType.Telephone:
                    return new TelephoneValidator();
                case AnswerType.Postcode:
                    return new PostcodeValidator();
                case AnswerType.Email:
                    return new EmailAddressValidator();
                case AnswerType.Int:
                    return new IntValidator();
                case AnswerType.Pick:
                    return new PickListItemValidator();
                case AnswerType.Template:
                    return new TemplateValidator();
                case AnswerType.Sig:
                    return new TemplateValidator();
                case AnswerType.Photo:
                    return new PhotoValidator();
                case AnswerType.Date:
                    return new DateTimeValidator();
                case AnswerType.Selection:
                    return new SelectionListValidator();
            }
            return new TextValidator();
        }


        private void SetQuestionPositionText()
        {
            // Shows a 1-based position: index 0 of 12 questions reads "1 / 12".
            QuestionPositionText = $"{_position + 1} / {QuestionItems?.Count}";
        }

        public bool ShowIsQuestionMandatoryVisibility
        {
            get { return _showIsQuestionMandatoryVisibility; }
            set
            {
                SetProperty(ref _showIsQuestionMandatoryVisibility, value);
            }
        }

        public bool QuestionHelpTextButtonVisibility
        {
            get { return _questionHelpTextButtonVisibility; }

            set
            {
                SetProperty(ref _questionHelpTextButtonVisibility, value);
            }
        }

        public bool QuestionHasAnswer
        {
            get { return _questionHasAnswer; }

            set
            {
                SetProperty(ref _questionHasAnswer, value);
            }
        }

        public bool UndoVisibility
        {
            get { return _undoVisibility; }

            set
            {
                SetProperty(ref _undoVisibility, value);
            }
        }

        public bool RedoVisibility
        {
            get { return _redoVisibility; }

            set
            {
                SetProperty(ref _redoVisibility, value);
            }
        }

        /// <summary>
        /// Computed on every read from Position. It returns null while the list is empty or
        /// Position is negative.
        /// </summary>
        public QuestionItem SelectedQuestion
        {
            get
            {
                return (Position >= 0 && QuestionItems?.Count > 0) ? QuestionItems[Position] : null;
            }
        }

        /// <summary>
        /// A date question without help text gets one generated from its DateConfig MaxDate and
        /// MinDate. The text is written into the question, so this happens only once per question.
        /// The help button is shown when the form, the section or the question has help text.
        /// </summary>
        private void CheckHelpTextButtonVisibility()
        {
            if (SelectedQuestion != null
                && string.IsNullOrEmpty(SelectedQuestion.HelpText) && SelectedQuestion.AnswerConfig is DateConfig)
            {
                SelectedQuestion.HelpText = "MaxDate: " + ((DateConfig)SelectedQuestion.AnswerConfig)?.MaxDate +
                                                      "\nMinDate: " + ((DateConfig)SelectedQuestion.AnswerConfig)?.MinDate;
            }
            QuestionHelpTextButtonVisibility = Form?.HelpText?.Length > 0 || Section?.HelpText?.Length > 0 || SelectedQuestion?.HelpText?.Length > 0;
        }

        public FormSectionItem Section
        {
            get { return _section; }
            set { SetProperty(ref _section, value); }
        }

        private void SetSection()
        {
            // Uses the first section whose SectionId matches the question, or null when none
            // matches.
            Section = Form?.Sections?.FirstOrDefault(s => s.SectionId == SelectedQuestion?.SectionId);
        }

        /// <summary>
        /// Passes the tour flag back and records the current question on the form so it can be
        /// restored. It adds the form unless the parameters already carry one, then saves pending
        /// answers before the page goes away.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_navigateFromTour)
            {
                parameters.Add("NavigateFromTour", _navigateFromTour);
            }

            if (Form != null)
            {
                Form.SelectedQuestion = SelectedQuestion;
            }

            if (!parameters.ContainsKey("FormItem"))
            {
                parameters.Add("FormItem", Form);
            }

            DeepSaveAnswers();
        }

        /// <summary>
        /// Sets the static flag so the first scroll event after arrival is ignored, and makes sure
        /// rating items exist. Without a FormItem it stops early and RefreshUI does not run. A
        /// "QuestionItems" parameter replaces the form's own list. The previously selected question
        /// is found again by both Id and SectionId; when it is missing, IndexOf(null) gives -1 and
        /// Position skips the setup.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            FirstTimeNavigatedTo = true;
            SetupRatingColor();
            _navigateFromTour = parameters.ContainsKey("NavigateFromTour") && parameters.GetValue<bool>("NavigateFromTour");

            var formItem = parameters.GetValue<FormItem>("FormItem");
            if (formItem == null)
            {
                return;
            }

            if (formItem.QuestionItems != null)
            {
                Form = formItem;
                FormSummary = Form.FormSummary;

                var passedQuestionItems = parameters.GetValue<QuestionItem[]>("QuestionItems");
                var questionItems = passedQuestionItems == null
                    ? Form.QuestionItems.ToList()
                    : passedQuestionItems.ToList();

                foreach (var questionItem in questionItems)
                {
                    // Each question gets a back reference to this view model.
                    questionItem.RootViewModel = this;
                }

                QuestionItems = questionItems;

                var selectedQuestion = Form.SelectedQuestion;
                if (selectedQuestion != null)
                {
                    Position = questionItems.IndexOf(questionItems.FirstOrDefault(q => q.Id == selectedQuestion.Id && q.SectionId == selectedQuestion.SectionId));
                }
            }

            RefreshUI();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Private, but its change raises PropertyChanged, which the commands observe to
        /// re-evaluate CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set
            {
                SetProperty(ref _alreadyHandlingTap, value);
            }
        }

        public DelegateCommand<ItemTappedEventArgs> QuestionSelectedCommand
        {
            get
            {
                return _questionSelectedCommand ?? (_questionSelectedCommand = new DelegateCommand<ItemTappedEventArgs>(QuestionSelected, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        public DelegateCommand<ItemTappedEventArgs> ShowQuestionHelpTextCommand
        {
            get
            {
                return _showQuestionHelpTextCommand ?? (_showQuestionHelpTextCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToNotes, x => !AlreadyHandlingTap)
                                                                                      .ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        public DelegateCommand<ItemTappedEventArgs> ClearAnswerCommand
        {
            get
            {
                return _clearAnswerCommand ?? (_clearAnswerCommand = new DelegateCommand<ItemTappedEventArgs>(ClearAnswer, x => !AlreadyHandlingTap)
                                                                     .ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        public DelegateCommand UndoCommand
        {
            get
            {               
                return _undoCommand ?? (_undoCommand = new DelegateCommand(Undo, 
                                                                     () => !AlreadyHandlingTap)
                                                                     .ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        public DelegateCommand RedoCommand
        {
            get
            {
                return _redoCommand ?? (_redoCommand = new DelegateCommand(Redo,
                                                                     () => !AlreadyHandlingTap)
                                                                     .ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        /// <summary>
        /// A finished stroke empties the template and signature redo stacks, so a new stroke ends
        /// the redo history. The buttons then follow the stroke and redo counts of whichever
        /// drawing type is current. Each paint handler calls this before clearing _isFingerPrinted.
        /// </summary>
        private void EnableRedoUndoVisibility()
        {
            if (_isFingerPrinted)
            {
                deletedCompletedPaths.Clear();
                _deletedSignatureCompletedPath.Clear();
            }

            if (SelectedQuestion.AnswerType == AnswerType.Template)
            {
                UndoVisibility = 0 < completedPaths.Count;
                RedoVisibility = 0 < deletedCompletedPaths.Count;
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Sig)
            {
                UndoVisibility = 0 < _signatureCompletedPath.Count;
                RedoVisibility = 0 < _deletedSignatureCompletedPath.Count;
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Photo)
            {
                UndoVisibility = 0 < _photoCompletedPath.Count;
                RedoVisibility = 0 < _photoDeletedPath.Count;
            }
        }
        
        /// <summary>
        /// Moves the newest stroke of the current drawing type onto its redo stack and repaints.
        /// Indexing the last stroke relies on the undo button showing only when a stroke exists
        /// (EnableRedoUndoVisibility). For templates and signatures the background is redrawn
        /// before the remaining strokes, which leaves the undone one out.
        /// </summary>
        private void Undo()
        {
            AlreadyHandlingTap = true;
            if (SelectedQuestion.AnswerType == AnswerType.Template)
            {
                var templatePath = completedPaths[completedPaths.Count - 1];
                deletedCompletedPaths.Push(templatePath);
                completedPaths.Remove(templatePath);
                _initMapOnce = true;
                // The next paint saves unless no strokes remain and nothing is stored. Example:
                // one stroke, nothing stored, undo gives false, and the answer is cleared just
                // below.
                _isLatestTemplate = !(0 >= completedPaths.Count && string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue));

                if (completedPaths.Count < 1 && string.IsNullOrEmpty((string) SelectedQuestion.SubmissionValue))
                {
                    ClearAnswerData();
                }
                SelectedQuestion.TemplateCanvas.InvalidateSurface();
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Sig)
            {
                var signaturePath = _signatureCompletedPath[_signatureCompletedPath.Count - 1];
                _deletedSignatureCompletedPath.Push(signaturePath);
                _signatureCompletedPath.Remove(signaturePath);
                _initSignature = true;
                _isNewSignature = !(0 >= _signatureCompletedPath.Count && string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue));

                if (_signatureCompletedPath.Count < 1 && string.IsNullOrEmpty((string)SelectedQuestion.SubmissionValue))
                {
                    ClearAnswerData();
                }
                SelectedQuestion.SignatureCanvas.InvalidateSurface();
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Photo)
            {
                var photoPath = _photoCompletedPath[_photoCompletedPath.Count - 1];
                _photoDeletedPath.Push(photoPath);
                _photoCompletedPath.Remove(photoPath);
                SelectedQuestion.PhotoCanvas.InvalidateSurface();
            }
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Pops the latest undone stroke of the current type back onto its list, flags a redraw and
        /// a save for templates and signatures, and repaints. An empty stack does nothing.
        /// </summary>
        private void Redo()
        {
            if (SelectedQuestion.AnswerType == AnswerType.Template)
            {
                if (deletedCompletedPaths.TryPop(out var templatePath))
                {
                    completedPaths.Add(templatePath);
                    _initMapOnce = true;
                    _isLatestTemplate = 0 < completedPaths.Count;
                    SelectedQuestion.TemplateCanvas.InvalidateSurface();
                }
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Sig)
            {
                if (_deletedSignatureCompletedPath.TryPop(out var signaturePath))
                {
                    _signatureCompletedPath.Add(signaturePath);
                    _initSignature = true;
                    _isNewSignature = true;
                    SelectedQuestion.SignatureCanvas.InvalidateSurface();
                }
            }
            else if (SelectedQuestion.AnswerType == AnswerType.Photo)
            {
                if (_photoDeletedPath.TryPop(out var photoPath))
                {
                    _photoCompletedPath.Add(photoPath);
                    SelectedQuestion.PhotoCanvas.InvalidateSurface();
                }
            }
        }

        /// <summary>
        /// Only raises and lowers the guard; selecting a question triggers nothing else here.
        /// </summary>
        public void QuestionSelected(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Clear current answer, when clear icon is tapped
        /// </summary>
        private async void ClearAnswer(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                var clearAnswerResponse = await ClearAnswer();
                if (!clearAnswerResponse)
                {
                    return;
                }

                ClearAnswerData();

                DeepSaveAnswers();

                SetupSelectedPositionInfo();
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Shows the translated clear prompt with no title and returns true when the user picks
        /// Yes.
        /// </summary>
        private async Task<bool> ClearAnswer()
        {
            var clearAnswerPrompt = _translator.GetValue("ClearAnswerPrompt");
            var yes = _translator.GetValue("Yes");
            var no = _translator.GetValue("No");
            var response = await _alertService.DisplayAlertAsync(null, clearAnswerPrompt, yes, no);

            return response;
        }

        /// <summary>
        /// Null in both answer fields with dirty and valid flags makes DeepSaveAnswers save the
        /// cleared answer. The clear button hides because no answer remains.
        /// </summary>
        private void ClearAnswerData()
        {
            if (SelectedQuestion != null)
            {
                SelectedQuestion.TempAnswer = null;
                SelectedQuestion.SubmissionValue = null;
                SelectedQuestion.AnswerIsDirty = true;
                SelectedQuestion.AnswerIsValid = true;
            }
            EnableClearButton();
        }

        /// <summary>
        /// Collects up to three help texts, for the form, section and question, under separate note
        /// keys. It lets FormNoteHelper add the question's min and max values, then opens the notes
        /// page with them.
        /// </summary>
        private async void NavigateToNotes(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                NavigationParameters navigationParameters = new NavigationParameters();
                Dictionary<NotesPageViewModel.NoteSection, string> noteInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();
                if (Form != null && Form.HelpText.IsNotEmptyOrNullOrWhiteSpace())
                {
                    noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, Form.HelpText);
                }
                if (Section != null && Section.HelpText.IsNotEmptyOrNullOrWhiteSpace())
                {
                    noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_TWO, Section.HelpText);
                }
                if (SelectedQuestion != null && SelectedQuestion.HelpText.IsNotEmptyOrNullOrWhiteSpace())
                {
                    noteInfo.Add(NotesPageViewModel.NoteSection.NOTE_THREE, SelectedQuestion.HelpText);
                }
                FormNoteHelper.SetupMinMaxValueInNotePage(SelectedQuestion, noteInfo);
                navigationParameters.Add("noteInfo", noteInfo);
                if (navigationParameters.Keys?.Count() > 0)
                {
                    await _navigationService.NavigateAsync($"NotesPage", navigationParameters);
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }
        
        /// <summary>
        /// Runs once after navigation: help button, rating items, clear button, yes/no colours and
        /// the swipe tip.
        /// </summary>
        public void RefreshUI()
        {
            CheckHelpTextButtonVisibility();
            SetupRatingColor();
            EnableClearButton();
            InitialiseBoolButtonColours();
            // The tip shows when the saved preference is missing (null) or true; the default for
            // the lookup is also true.
            ShowSwipeToolTip = _applicationProperties.GetValueForKeyWithDefault("ShowToolTip", true) == null || (bool)_applicationProperties.GetValueForKeyWithDefault("ShowToolTip", true);
        }

        /// <summary>
        /// The clear button shows when the question has a stored or pending answer and is not
        /// marked not applicable.
        /// </summary>
        private void EnableClearButton()
        {
            QuestionHasAnswer = ((SelectedQuestion?.SubmissionValue != null || SelectedQuestion?.TempAnswer != null) && SelectedQuestion.NotApplicable == false ? true : false);
        }

        /// <summary>
        /// Builds ten dimmed, visible items, but only when forced or when none exist yet. Otherwise
        /// the current items, with their visibility, are kept.
        /// </summary>
        private void SetupRatingColor(bool forceRefresh = false)
        {
            if (forceRefresh == true || RatingItems == null || !RatingItems.Any())
            {
                List<RatingItem> ratingItems = new List<RatingItem>();
                for (var i = 0; i < RATING_SIZE; i++)
                {
                    var ratingItem = new RatingItem();
                    ratingItem.IsVisible = true;
                    ratingItem.RatingOpacity = MIN_OPACITY;
                    ratingItems.Add(ratingItem);
                }
                RatingItems = new ObservableCollection<RatingItem>(ratingItems);
            }
        }

        /// <summary>
        /// Hides every item whose index is at or beyond the maximum: 5 hides indexes 5 to 9. It
        /// never shows items again; SetRatingUILayout rebuilds them first.
        /// </summary>
        private void SetVisibleRating(int maxRating)
        {
            for (var i = 0; i < RatingItems.Count; i++)
            {
                if (maxRating <= i)
                {
                    RatingItems[i].IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Appends two dimmed entries to BoolOpacity. For a yes/no question it then applies the
        /// stored answer, and SetBoolButtonColours writes only indexes 0 and 1.
        /// </summary>
        private void InitialiseBoolButtonColours()
        {
            for (var i = 0; i < 2; i++)
            {
                var opacity = MIN_OPACITY;
                BoolOpacity.Add(opacity);
            }

            if (SelectedQuestion?.AnswerType == AnswerType.Bool)
            {
                var boolAnswer = (bool?)SelectedQuestion.SubmissionValue;
                SetBoolButtonColours(boolAnswer);
            }
        }
    }
}
