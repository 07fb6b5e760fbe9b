/*
 * Drives a form-filling page: it receives a form through navigation, loads the form's questions if
 * they are missing, and shows them in collapsible sections. Taps on start, pause, resume and stop
 * move the form between FormState values. Each of those taps checks mandatory answers, saves the
 * submission with a GPS fix, and then pushes, syncs and navigates according to the new state. The
 * AlreadyHandlingTap flag disables the start, stop and question commands while a tap is being
 * handled. OnNavigatedTo must supply the form before the setup and section logic run, because
 * those read Form directly.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BrivaVan.Features.Form;
using BrivaVan.Interfaces;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Utilities.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Prism view model; the INavigationAware hooks are where the form arrives and where the tour
    /// flag is handed back to the previous page.
    /// </summary>
    public class FormPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IApplicationProperties _applicationProperties;
        private readonly INetworkManager _networkManager;
        private readonly IConfigurationManager _configurationManager;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ILoggingService _loggingService;
        private readonly IFormRetriever _formSchemaRetriever;
        private readonly ILocationProvider _locationProvider;
        private readonly ISaveFormSubmissionWorkflow _saveFormSubmissionWorkFlow;
        private readonly IMandatoryAnswersWorkflow _mandatoryAnswersWorkflow;
        private readonly IPushFormSubmission _pushFormSubmission;
        private readonly ILoadFormWorkflow _loadFormWorkflow;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly ITask _task;

        /// <summary>
        /// Read from the incoming "NavigateFromTour" parameter in OnNavigatedTo, and passed back in
        /// OnNavigatedFrom only when true.
        /// </summary>
        private bool _navigateFromTour;

        /// <summary>
        /// Counts filled by InitialiseFormSummary and attached to Form before navigating to the
        /// question page.
        /// </summary>
        public FormSummaryItem FormSummary { get; set; } = new FormSummaryItem();

        private FormItem _form;
        private DelegateCommand<Grouping<SectionItemViewModel, QuestionItem>> _sectionSelectedCommand;

        /// <summary>
        /// Each grouping pairs a section view model with the questions currently shown under it:
        /// empty while the section is collapsed, filled from QuestionItems while expanded.
        /// </summary>
        private ObservableCollection<Grouping<SectionItemViewModel, QuestionItem>> _sections = new ObservableCollection<Grouping<SectionItemViewModel, QuestionItem>>();
        /// <summary>
        /// Backing field for SelectedSectionViewModel; it changes only when a section is expanded,
        /// so collapsing leaves the last expanded section in place.
        /// </summary>
        public SectionItemViewModel _selectedSectionViewModel;
        private QuestionItem _selectedQuestion;
        private bool _sectionEnable;
        private bool _isQuestionListEnabled;

        public FormPageViewModel(INavigationService navigationService, IAlertService alertService, ITranslator translator, IApplicationProperties applicationProperties, INetworkManager networkManager, IActivityIndicatorService activityIndicatorService, ILoggingService loggingService, IFormRetriever formSchemaRetriever, ILocationProvider locationProvider,
            ISaveFormSubmissionWorkflow saveFormSubmissionWorkFlow, IMandatoryAnswersWorkflow mandatoryAnswersWorkflow, IDependencyServiceWrapper dependencyServiceWrapper, IPushFormSubmission pushFormSubmission, IConfigurationManager configurationManager, ILoadFormWorkflow loadFormWorkflow
            ,IXamarinFormsDeviceWrapper device, ITask task)
        {
            _navigationService = navigationService;
            _alertService = alertService;
            _translator = translator;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _configurationManager = configurationManager;
            _loadFormWorkflow = loadFormWorkflow;
            _loggingService = loggingService;
            _formSchemaRetriever = formSchemaRetriever;
            _locationProvider = locationProvider;
            _saveFormSubmissionWorkFlow = saveFormSubmissionWorkFlow;
            _mandatoryAnswersWorkflow = mandatoryAnswersWorkflow;
            _pushFormSubmission = pushFormSubmission;
            _device = device;
            _task = task;
        }

        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;

        public FormItem Form
        {
            get { return _form; }
            set { SetProperty(ref _form, value); }
        }

        /// <summary>
        /// Assigned from outside this class; ExpandSection uses it only on Android, and while it is
        /// null the dependency-service scroll is used instead.
        /// </summary>
        public ListView FormListView { get; set; }

        public ObservableCollection<Grouping<SectionItemViewModel, QuestionItem>> Sections
        {
            get { return _sections; }
            set { SetProperty(ref _sections, value); }
        }

        /// <summary>
        /// Built lazily and observes AlreadyHandlingTap, but it has no can-execute predicate, so
        /// re-queries still report it as executable.
        /// </summary>
        public DelegateCommand<Grouping<SectionItemViewModel, QuestionItem>> SectionSelectedCommand => _sectionSelectedCommand ?? (_sectionSelectedCommand = new DelegateCommand<Grouping<SectionItemViewModel, QuestionItem>>(SectionSelected).ObservesProperty(() => AlreadyHandlingTap));

        private void SectionSelected(Grouping<SectionItemViewModel, QuestionItem> sectionGroup)
        {
            try
            {
                // Set inside the try so the finally clears it on every path, including the early
                // return for a null group.
                AlreadyHandlingTap = true;

                if (sectionGroup == null)
                {
                    return;
                }

                // Sections are built with Selected false, so the call from SetDefaultSection
                // always expands the chosen section; a later tap on the same header collapses it.
                sectionGroup.Key.Selected = !sectionGroup.Key.Selected; // toggle
                                                                        // to show questions;
                if (sectionGroup.Key.Selected)
                {
                    // Only an expansion updates the selected section.
                    SelectedSectionViewModel = sectionGroup.Key;
                    ExpandSection(sectionGroup);
                }
                else // hide the questions;
                {
                    CollapseSection(sectionGroup);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a broken toggle does not escape the
                // command handler; the null-conditional tolerates a missing logger.
                _loggingService?.Warn($"{nameof(SectionSelected)}=>: {ex.Message}");
                _loggingService?.Debug($"{nameof(SectionSelected)}=>: {ex.StackTrace}");
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Collapsing removes the question rows from the grouping rather than hiding them; they
        /// stay in QuestionItems so ExpandSection can refill the group.
        /// </summary>
        private void CollapseSection(Grouping<SectionItemViewModel, QuestionItem> sectionGroup)
        {
            if (sectionGroup != null)
            {
                sectionGroup?.Clear();
                // This icon string is also the marker GetTotalQuestionItemPerSection uses to tell
                // collapsed sections from expanded ones.
                sectionGroup.Key.ExpandCollapseIcon = "icon-arrow-down2";
            }
        }

        /// <summary>
        /// Refills the group with QuestionItems matching the section's SectionId, marks it
        /// expanded, then scrolls.
        /// </summary>
        private void ExpandSection(Grouping<SectionItemViewModel, QuestionItem> sectionGroup)
        {
            var sectionId = sectionGroup.Key.Section.SectionId;
            var items = QuestionItems.Where(i => i.SectionId == sectionId);
            // Rows are added only to an empty group, so expanding a group that is already filled
            // does not duplicate its questions.
            if (!sectionGroup.Any())
            {
                items.ForEach(item =>
                {
                    sectionGroup.Add(item);
                });
            }
            sectionGroup.Key.ExpandCollapseIcon = "icon-arrow-up2";
            // On Android with a list view attached, the list scrolls to SelectedQuestion, centred
            // and without animation, and the platform scroll service is skipped.
            if (FormListView != null && _device.RuntimePlatform == _device.Android)
            {
                FormListView.ScrollTo(SelectedQuestion, ScrollToPosition.Center, false);
                return;
            }
            ScrollToSectionPosition(sectionGroup);
        }

        /// <summary>
        /// Does nothing for an empty group; otherwise it hands the platform IScrollToPosition
        /// implementation the row offset of the section and its number of rows.
        /// </summary>
        private void ScrollToSectionPosition(Grouping<SectionItemViewModel, QuestionItem> sectionGroup)
        {
            if (sectionGroup.Any())
            {
                var overallQuestionCounts = GetTotalQuestionItemPerSection(sectionGroup);
                DependencyService.Get<IScrollToPosition>().ScrollToPosition(overallQuestionCounts, sectionGroup.Count());
            }
        }

        /// <summary>
        /// Walks Sections in order up to the target section, adding each earlier expanded section's
        /// question count plus 5 extra rows. Example: with A expanded holding 3 questions, B
        /// collapsed, and C the target, the result is 3 + 5 = 8; B adds nothing, not even a row for
        /// its header.
        /// </summary>
        private int GetTotalQuestionItemPerSection(Grouping<SectionItemViewModel, QuestionItem> sectionGroup)
        {
            int totalQuestionsCount = 0;
            int extraRowsPerSection = 5;
      
            foreach (var item in Sections)
            {
                if (item.Key.Section.SectionId == sectionGroup.Key.Section.SectionId)
                {
                    break;
                }
                if(item.Key.ExpandCollapseIcon== "icon-arrow-up2")
                    totalQuestionsCount += item.Count() + extraRowsPerSection;
            }
            return totalQuestionsCount;
        }


        /// <summary>
        /// Replaced as a whole in SetUpFormPageUI from Form.QuestionItems; it is the source for
        /// section rows, the mandatory check and the summary counts.
        /// </summary>
        public ObservableCollection<QuestionItem> QuestionItems
        {
            get { return _questionItems; }
            set { SetProperty(ref _questionItems, value); }
        }

        private string _totalCompleteCount = string.Empty;
        public string TotalCompleteCount
        {
            get { return _totalCompleteCount; }
            set { SetProperty(ref _totalCompleteCount, value); }
        }


        public SectionItemViewModel SelectedSectionViewModel
        {
            get { return _selectedSectionViewModel; }
            set { SetProperty(ref _selectedSectionViewModel, value); }
        }

        public QuestionItem SelectedQuestion
        {
            get { return _selectedQuestion; }
            set { SetProperty(ref _selectedQuestion, value); }
        }

        /// <summary>
        /// Starts as the play icon; SetPlayPauseIcon overwrites it from Form.Status in RefreshUI.
        /// </summary>
        private string _playPauseIcon = "icon-play4";

        private ObservableCollection<QuestionItem> _questionItems = new ObservableCollection<QuestionItem>();

        public string PlayPauseIcon
        {
            get { return _playPauseIcon; }
            set { SetProperty(ref _playPauseIcon, value); }
        }

        /// <summary>
        /// True only while the form is Started or Resumed; set in SetPlayPauseIcon.
        /// </summary>
        public bool SectionEnable
        {
            get
            {
                return _sectionEnable;
            }

            set
            {
                SetProperty(ref _sectionEnable, value);
            }
        }

        /// <summary>
        /// Visible by default until SetStopButtonVisibility runs.
        /// </summary>
        private bool _stopButtonVisibility = true;
        public bool StopButtonVisibility
        {
            get
            {
                return _stopButtonVisibility;
            }

            set
            {
                SetProperty(ref _stopButtonVisibility, value);
            }
        }

        public bool IsQuestionListEnabled
        {
            get { return _isQuestionListEnabled; }
            set { SetProperty(ref _isQuestionListEnabled, value); }
        }

        private DelegateCommand _startOrPauseFormCommand;
        /// <summary>
        /// Both commands are disabled while AlreadyHandlingTap is true; ObservesProperty re-raises
        /// CanExecuteChanged whenever the flag changes, so a second tap cannot start a second save.
        /// </summary>
        public DelegateCommand StartOrPauseFormCommand =>
            _startOrPauseFormCommand ?? (_startOrPauseFormCommand = new DelegateCommand(StartOrPauseForm, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
        private DelegateCommand _stopFormCommand;
        public DelegateCommand StopFormCommand =>
            _stopFormCommand ?? (_stopFormCommand = new DelegateCommand(StopForm, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// State machine for the start/pause button and the stop button. Started or Resumed go to
        /// Paused, or to Completed when stopping. Paused goes to Resumed even when stopping.
        /// NotStarted, Completed and any other state go to Started.
        /// </summary>
        private FormState GetNextFormState(bool formStopped = false)
        {
            FormState nextFormState = FormState.Started;

            switch (Form.Status)
            {
                case FormState.Started:
                case FormState.Resumed:
                    nextFormState = formStopped ? FormState.Completed : FormState.Paused;
                    break;
                case FormState.Paused:
                    nextFormState = FormState.Resumed;
                    break;
                default: // not started or completed - begin (start again
                         // from scratch option)
                    nextFormState = FormState.Started;
                    break;
            }

            return nextFormState;
        }

        /// <summary>
        /// Commands need a void handler; the awaited workflow catches its own exceptions.
        /// </summary>
        private async void StartOrPauseForm()
        {
            await ExecuteSaveFormSubmissionWorkflow();
        }

        private async void StopForm()
        {
            await ExecuteSaveFormSubmissionWorkflow(true);
        }

        /// <summary>
        /// Main save path: mandatory check, choice of state, submission update, location fix, save,
        /// and then one retry when a stop did not complete the form. tryAgain limits that retry to
        /// a single extra pass.
        /// </summary>
        private async Task ExecuteSaveFormSubmissionWorkflow(bool formStopped = false, bool tryAgain = false)
        {
            try
            {
                AlreadyHandlingTap = true;

                // Employee id from the current punch data, passed through to the save.
                var currentEmployeeId = _configurationManager.PunchResponseData.EmployeeId;

                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                await _task.Delay(500);
                // A null result is treated below as no mandatory question still unanswered.
                var mandatoryQuestion = _mandatoryAnswersWorkflow.Execute(QuestionItems.ToArray());
                // Stopping with nothing mandatory missing goes straight to Completed; otherwise
                // GetNextFormState decides, so stopping from Started with a gap yields Completed
                // and is blocked just below, while stopping from Paused yields Resumed.
                FormState nextFormState = formStopped && mandatoryQuestion == null ? FormState.Completed : GetNextFormState(formStopped);
                // Kept so it can be written back onto Form if no location is obtained.
                var currentFormState = Form.Status;
                // Completion is refused while a mandatory question is open: the user is sent to
                // the question page with only the mandatory questions, the first of them selected,
                // and shown the prompt.
                if (nextFormState == FormState.Completed && mandatoryQuestion != null)
                {
                    AlreadyHandlingTap = false;
                    await ExecuteQuestionSelectedWorkflow(QuestionItems.Where(q => q.Mandatory == true).ToArray()).ConfigureAwait(true);

                    _alertService.DisplayNotification(_translator.GetValue("MandatoryPrompt"));
                    _activityIndicatorService.ShowLoading(false);
                    return;
                }

                // The end-date flag is true only for forms with no incident, checkpoint or tour
                // link.
                ServiceDelivery_FormSubmissions formSubmission = _saveFormSubmissionWorkFlow.UpdateFormItem(Form, nextFormState, NeedToSaveEndDate());
                // Item1 carries the GPS data and Item2 the operation result checked for errors.
                var currentLocation = await _locationProvider.GetLocationAsync(30).ConfigureAwait(true);

                // Without a location nothing is saved: the loader is hidden, the error is shown,
                // and the form's status is restored.
                if (currentLocation.Item2.IsError)
                {
                    _activityIndicatorService.ShowLoading(false);
                    await _alertService.DisplayAlertUsingErrorInfo(currentLocation.Item2);
                    Form.Status = currentFormState;
                }
                else
                {
                    await FormSubmissionSaveWorkFlow(currentLocation.Item1, formSubmission, nextFormState, currentEmployeeId).ConfigureAwait(false);
                }

                // When a stop leaves the form not Completed, the whole path runs once more as a
                // stop with tryAgain set. Example: from Paused, the first pass saves Resumed; the
                // retry then sees Resumed and either completes the form or, with a mandatory gap,
                // routes to those questions.
                if (!tryAgain & (formStopped && Form.Status != FormState.Completed))
                {
                    await ExecuteSaveFormSubmissionWorkflow(true, true);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"Operation canceled exception ExecuteSaveFormWorkflow : {ex.Message}");
                _loggingService.Debug($"Operation canceled exception ExecuteSaveFormWorkflow: {ex.StackTrace}");
                // Cancellation is reported through the alert service rather than rethrown.
                await _alertService.DisplayAlertUsingErrorInfo(new OperationDetail(999, ex, ""));
            }
            catch (Exception ex)
            {
                // Exceptions whose message contains "rootpage", in any case, are dropped without
                // logging or alert.
                if (!ex.Message.ToLower().Contains("rootpage"))
                {
                    _loggingService.Warn($"Exception during ExecuteSaveFormWorkflow : {ex.Message}");
                    _loggingService.Debug($"Exception during ExecuteSaveFormWorkflow: {ex.StackTrace}");
                    await _alertService.DisplayAlertUsingErrorInfo(new OperationDetail(999, ex, ""));
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Null and Guid.Empty both count as no link. Example: TourId set and the other two empty
        /// gives false.
        /// </summary>
        private bool NeedToSaveEndDate()
        {
            // An end date is saved here only for an ad hoc form, one with no IncidentId,
            // TourDefinitionLocationId or TourId; a linked form gets it when its incident or
            // checkpoint is saved.
            return (Form.IncidentId == null || Form.IncidentId == Guid.Empty)
                && (Form.TourDefinitionLocationId == null || Form.TourDefinitionLocationId == Guid.Empty)
                && (Form.TourId == null || Form.TourId == Guid.Empty);
        }

        /// <summary>
        /// Saves the submission and, only when the alert service reports no error, records the
        /// pending sync and pushes or refreshes. It then starts a background sync and lets the new
        /// state decide navigation. The loader is hidden in the finally on every path.
        /// </summary>
        private async Task FormSubmissionSaveWorkFlow(GPSData gpsData, ServiceDelivery_FormSubmissions formSubmissions, FormState nextFormState, int employeeId)
        {
            try
            {
                var sumbmitResult = _saveFormSubmissionWorkFlow.Execute(gpsData, formSubmissions, nextFormState, employeeId);

                // The block runs only when CheckAndDisplayAlertIfError returns false.
                if (!await _alertService.CheckAndDisplayAlertIfError(sumbmitResult.OperationDetail, true, false, false, CallType.Unknown).ConfigureAwait(true))
                {
                    // The pending-sync flag is stored before any push or sync is started.
                    _applicationProperties.SaveProperty("MustSync", true, true);

                    if (nextFormState == FormState.Paused || nextFormState == FormState.Completed)
                    {
                        // The push is started but not awaited, so the sync and navigation below go
                        // ahead while it runs; the second argument is true only when completing.
                        _pushFormSubmission
                            .PushPendingSubmissionsToServer(formSubmissions.SubmissionId, nextFormState == FormState.Completed)
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        // Started or Resumed forms stay on this page, so icons, buttons and
                        // sections are rebuilt for the new state.
                        RefreshUI();
                    }
                    _networkManager.AttemptBackgroundSync(_configurationManager, _applicationProperties, true, true);
                    await UpdateUiForNewFormState();
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"{nameof(FormSubmissionSaveWorkFlow)} : {ex.Message}");
                _loggingService.Debug($"{nameof(FormSubmissionSaveWorkFlow)}: {ex.StackTrace}");
                // Rethrown so ExecuteSaveFormSubmissionWorkflow reports the cancellation.
                throw ex;
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The flag is handed back only when set, so a page reached outside a tour receives no
            // key.
            if (_navigateFromTour)
            {
                parameters.Add("NavigateFromTour", _navigateFromTour);
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Hides any loader still showing from the page that navigated here.
            _activityIndicatorService.ShowLoading(false);

            // Without a "FormItem" parameter, Form keeps its previous value, and SetUpFormPageUI
            // returns at once if that is null.
            if (parameters.ContainsKey("FormItem"))
            {
                Form = parameters.GetValue<FormItem>("FormItem");

                SelectedQuestion = Form.SelectedQuestion;
            }
            // A missing key resets the flag to false rather than keeping an older value.
            _navigateFromTour = parameters.ContainsKey("NavigateFromTour") ? parameters.GetValue<bool>("NavigateFromTour") : false;
            SetUpFormPageUI();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Raises property change through SetProperty, which is what re-evaluates every command
        /// that observes it.
        /// </summary>
        bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        DelegateCommand _questionSelectedCommand;
        bool _alreadyHandlingTap;

        /// <summary>
        /// Disabled while another tap is being handled.
        /// </summary>
        public DelegateCommand QuestionSelectedCommand => _questionSelectedCommand ?? (_questionSelectedCommand = new DelegateCommand(QuestionSelectedWorkflow, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void QuestionSelectedWorkflow()
        {
            try
            {
                AlreadyHandlingTap = true;
                await ExecuteQuestionSelectedWorkflow();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"{nameof(QuestionSelectedWorkflow)} : {ex.Message}");
                _loggingService.Debug($"{nameof(QuestionSelectedWorkflow)}: {ex.StackTrace}");
                // A cancellation rethrown by ExecuteQuestionSelectedWorkflow ends up here as a
                // translated alert.
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("TaskWasCancelled"));
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// A null Form does nothing. NotStarted or Paused forms open the notes for the selected
        /// question instead. Otherwise it navigates to the question page with the form, its summary
        /// and the chosen question.
        /// </summary>
        public async Task ExecuteQuestionSelectedWorkflow(QuestionItem[] filteredQuestionItems = null)
        {
            try
            {
                if (Form != null)
                {
                    if (Form.Status == FormState.NotStarted || Form.Status == FormState.Paused)
                    {
                        // NavigateToNotesPage is async void, so this returns before that
                        // navigation finishes.
                        NavigateToNotesPage(SelectedQuestion);
                        return;
                    }

                    // Falls back to the first question when nothing is selected, so the question
                    // page always has a starting question if any exist.
                    if (SelectedQuestion == null && QuestionItems.Any())
                    {
                        SelectedQuestion = QuestionItems.FirstOrDefault();
                    }
                    var navParams = new NavigationParameters();
                    Form.FormSummary = FormSummary;
                    // A filtered list, such as the mandatory questions, selects its own first
                    // item; without one the current selection is kept and the "QuestionItems"
                    // parameter is null.
                    Form.SelectedQuestion = filteredQuestionItems != null ? filteredQuestionItems.FirstOrDefault() : SelectedQuestion;
                    navParams.Add("FormItem", Form);
                    navParams.Add("QuestionItems", filteredQuestionItems);
                    await _navigationService.NavigateAsync("QuestionAnswerPage", navParams).ConfigureAwait(true);
                }
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"{nameof(ExecuteQuestionSelectedWorkflow)} : {ex.Message}");
                _loggingService.Debug($"{nameof(ExecuteQuestionSelectedWorkflow)}: {ex.StackTrace}");
                throw ex;
            }
        }

        /// <summary>
        /// Makes sure the form is loaded, then copies its questions, counts them, and builds the
        /// page state.
        /// </summary>
        private void SetUpFormPageUI()
        {
            if (Form == null)
            {
                return;
            }

            var formLoadSuccessful = true;
            // Repopulates through the retriever when the load state is not LoadOk or the question
            // list is empty; a null question list makes the comparison false, so it does not
            // trigger this on its own.
            if (Form.LoadState != FormRetriever.FormLoadState.LoadOk || Form.QuestionItems?.Count() <= 0)
            {
                var formLoadState = _formSchemaRetriever.PopulateForm(Form, true);

                formLoadSuccessful = _loadFormWorkflow.IsFormLoadOkay(formLoadState);
            }
            // If the load is judged not okay, the page keeps its previous questions and sections.
            if (!formLoadSuccessful)
            {
                return;
            }
            // A fresh observable copy, so later section edits do not touch Form.QuestionItems.
            QuestionItems = new ObservableCollection<QuestionItem>(Form.QuestionItems);
            InitialiseFormSummary();
            RefreshUI();
        }

        /// <summary>
        /// Each count covers one status; questions in any other status are in none of them.
        /// </summary>
        private void InitialiseFormSummary()
        {
            FormSummary.AnsweredCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.Answered);
            FormSummary.UnansweredCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredNonMandatory);
            FormSummary.MandatoryCount = QuestionItems.Count(qi => qi.QuestionStatus == QuestionStatus.UnansweredMandatory);
        }

        /// <summary>
        /// Rebuilds Sections from Form.Sections with every section collapsed, keeping the first
        /// section for each SectionId, then expands the default section. Example: ids 1, 2, 1 give
        /// two groupings, 1 and 2. Null or empty sections leave Sections empty and expand nothing.
        /// </summary>
        private void PopulateSections()
        {
            Sections?.Clear();
            var sectionItems = Form.Sections?

                .Select(x => new SectionItemViewModel { Section = x, Selected = false })
                .GroupBy(sc => new { sc.Section.SectionId })
                .Select(g => g.First())
                .ToList();

            if (sectionItems?.Count > 0)
            {
                sectionItems.ForEach(sc => Sections.Add(new Grouping<SectionItemViewModel, QuestionItem>(sc, new List<QuestionItem>())));
                SetDefaultSection();
            }
        }

        /// <summary>
        /// Chooses the section holding SelectedQuestion, or the first section when no question is
        /// selected. SingleOrDefault cannot see duplicates because PopulateSections removes them.
        /// If the question's section is absent, the result is null and SectionSelected returns
        /// without expanding anything.
        /// </summary>
        private void SetDefaultSection()
        {
            var section = Sections?.FirstOrDefault();
            if (SelectedQuestion != null)
            {
                var sectionId = SelectedQuestion.SectionId;
                section = Sections?.SingleOrDefault(s => s.Key.Section.SectionId == sectionId);
            }
            SectionSelected(section);
        }

        /// <summary>
        /// Only Started and Resumed show the pause icon and enable the sections; NotStarted,
        /// Paused, Completed and any other state show play and disable them.
        /// </summary>
        private void SetPlayPauseIcon()
        {
            switch (Form.Status)
            {
                case FormState.Started:
                case FormState.Resumed:
                    PlayPauseIcon = "icon-pause2";
                    SectionEnable = true;
                    break;
                case FormState.NotStarted:
                case FormState.Paused:
                    PlayPauseIcon = "icon-play4";
                    SectionEnable = false;
                    break;
                default:
                    PlayPauseIcon = "icon-play4";
                    SectionEnable = false;
                    break;
            }
        }

        private void SetStopButtonVisibility()
        {
            // Hidden for NotStarted, Completed or a null Form.
            StopButtonVisibility = (Form?.Status == FormState.Started || Form?.Status == FormState.Paused || Form?.Status == FormState.Resumed);
        }

        DelegateCommand _navigateToNotesCommand;

        /// <summary>
        /// Has no can-execute check and does not observe AlreadyHandlingTap.
        /// </summary>
        public DelegateCommand NavigateToNotesCommand => _navigateToNotesCommand ?? (_navigateToNotesCommand = new DelegateCommand(NavigateToNotes));

        bool _notesButtonVisibility;

        public bool NotesButtonVisibility
        {
            get { return _notesButtonVisibility; }
            set { SetProperty(ref _notesButtonVisibility, value); }
        }

        private void NavigateToNotes()
        {
            NavigateToNotesPage();
        }
        /// <summary>
        /// Nothing happens unless the form has help text. Note one is the form's help, two the help
        /// of the question's section, three the question's own help; the helper then adds the
        /// question's min/max details.
        /// </summary>
        private async void NavigateToNotesPage(QuestionItem question = null)
        {
            var navParams = new NavigationParameters();

            var notesInfo = new Dictionary<NotesPageViewModel.NoteSection, string>();

            if (Form.HelpText?.Length > 0)
            {
                notesInfo.Add(NotesPageViewModel.NoteSection.NOTE_ONE, Form.HelpText);
                navParams.Add("FormItem", Form);
                if (question != null)
                {
                    foreach (var item in Sections)
                    {
                        if (item.Key.Section.SectionId == question.SectionId)
                        {
                            // Added even when the section help text is empty; sections are unique
                            // by id, so this key is added at most once.
                            notesInfo.Add(NotesPageViewModel.NoteSection.NOTE_TWO, item.Key.Section.HelpText);
                        }
                    }
                    if (question != null && question.HelpText.IsNotEmptyOrNullOrWhiteSpace())
                    {
                        notesInfo.Add(NotesPageViewModel.NoteSection.NOTE_THREE, question.HelpText);
                    }
                    FormNoteHelper.SetupMinMaxValueInNotePage(question, notesInfo);
                }

                navParams.Add("noteInfo", notesInfo);
                await _navigationService.NavigateAsync("NotesPage", navParams).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Completed or Paused forms go back with "GoBack" false. Started forms go on to the
        /// question page. Resumed forms stay here.
        /// </summary>
        private async Task UpdateUiForNewFormState()
        {
            if (Form.Status == FormState.Completed || Form.Status == FormState.Paused)
            {
                var backParameters = new NavigationParameters
                {
                    { "GoBack", false }
                };

                await _navigationService.GoBackAsync(backParameters);
            }
            else if (Form.Status == FormState.Started)
            {
                try
                {
                    await ExecuteQuestionSelectedWorkflow();
                }
                catch (OperationCanceledException ex)
                {
                    _loggingService.Warn($"{nameof(UpdateUiForNewFormState)} : {ex.Message}");
                    _loggingService.Debug($"{nameof(UpdateUiForNewFormState)}: {ex.StackTrace}");
                    // Rethrown to FormSubmissionSaveWorkFlow, which rethrows it again.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Icons and button visibility come first; PopulateSections runs last because it rebuilds
        /// the groupings and expands and scrolls to the default section.
        /// </summary>
        public void RefreshUI()
        {
            SetPlayPauseIcon();
            SetStopButtonVisibility();
            NotesButtonVisibility = Form.HelpText?.Length > 0;
            PopulateSections();
        }
    }
}
