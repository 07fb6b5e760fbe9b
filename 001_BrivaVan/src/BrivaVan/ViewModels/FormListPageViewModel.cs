/*
 * Loads the forms available for the current language, shows them grouped by StatusForUI, and opens
 * the selected one on tap. OnNavigatedTo either navigates straight back when a "GoBack" parameter
 * is present or runs PopulateUI. PopulateUI retrieves the form items, reports load-state and
 * connection problems, partially populates the items, drops untitled ones and rebuilds Forms.
 * FormTappedCommand asks the load-form workflow to load SelectedForm and navigates to "FormPage"
 * with it only on LoadOk, while AlreadyHandlingTap disables the command during the load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Features.Form;
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Utilities;
using Unity;

namespace BrivaVan.ViewModels
{
    public class FormListPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IFormRetriever _formSchemaRetriever;
        private readonly ILoggingService _loggingService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly ILoadFormWorkflow _loadFormWorkflow;
        private readonly IConfigurationManager _configurationManager;

        /// <summary>
        /// Busy flag read by FormTappedCommand's CanExecute, so a second tap is ignored while a
        /// form is loading.
        /// </summary>
        private bool _alreadyHandlingTap;
        /// <summary>
        /// Set in PopulateUI from the workflow; the LanguageCode property wraps it without change
        /// notification.
        /// </summary>
        private string languageCode;
        private DelegateCommand _formTappedCommand;

        private ObservableCollection<Grouping<int, FormItem>> _forms;
        private FormItem _selectedForm;

        /// <summary>
        /// Constructor selected by Unity; it assigns every dependency.
        /// </summary>
        [InjectionConstructor]
        public FormListPageViewModel(INavigationService navigationService, IFormRetriever formSchemaRetriever,
            ILoggingService loggingService, IActivityIndicatorService activityIndicatorService,
            IAlertService alertService, ITranslator translator,
            ILoadFormWorkflow loadFormWorkflow, IConfigurationManager configurationManager)
        {
            _navigationService = navigationService;
            _formSchemaRetriever = formSchemaRetriever;
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _alertService = alertService;
            _translator = translator;
            _loadFormWorkflow = loadFormWorkflow;
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Leaves _loggingService and _configurationManager null; PopulateUI's logging uses ?. and
        /// so tolerates this.
        /// </summary>
        public FormListPageViewModel(INavigationService navigationService, IFormRetriever formSchemaRetriever,
            IActivityIndicatorService activityIndicatorService, IAlertService alertService, ITranslator translator,
            ILoadFormWorkflow loadFormWorkflow)
        {
            _navigationService = navigationService;
            _formSchemaRetriever = formSchemaRetriever;
            _activityIndicatorService = activityIndicatorService;
            _translator = translator;
            _alertService = alertService;
            _loadFormWorkflow = loadFormWorkflow;
        }

        /// <summary>
        /// Read from the configured theme on each access.
        /// </summary>
        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        private string LanguageCode
        {
            get => languageCode;
            set => languageCode = value;
        }

        public DelegateCommand FormTappedCommand =>
            _formTappedCommand ??= new DelegateCommand(CheckFormForNavigation, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap);

        private async void CheckFormForNavigation()
        {
            try
            {
                AlreadyHandlingTap = true;

                // Any result other than LoadOk leaves the user on the list; this is the only path
                // to FormPage.
                var loadFormStateResult = await _loadFormWorkflow.LoadForm(SelectedForm, true);

                if (loadFormStateResult == FormRetriever.FormLoadState.LoadOk)
                {
                    NavigateToForm();
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        private async void NavigateToForm()
        {
            // Hands the tapped FormItem to the form page under the key "FormItem".
            var navigationParams = new NavigationParameters {{"FormItem", SelectedForm}};

            await _navigationService.NavigateAsync("FormPage", navigationParams);
        }

        public ObservableCollection<Grouping<int, FormItem>> Forms
        {
            get => _forms;
            set => SetProperty(ref _forms, value);
        }

        public FormItem SelectedForm
        {
            get => _selectedForm;
            set => SetProperty(ref _selectedForm, value);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A "GoBack" parameter makes this page navigate back immediately and skip loading the
            // list.
            if (parameters.ContainsKey("GoBack"))
            {
                await _navigationService.GoBackAsync();
            }
            else
            {
                await PopulateUI();
            }
        }

        private async Task PopulateUI()
        {
            try
            {
                // Shown before any work; the finally block hides it whether the load succeeds or
                // is cancelled.
                _activityIndicatorService.ShowLoading(true);

                LanguageCode = _loadFormWorkflow.GetLanguageCode();

                // ConfigureAwait(true) resumes on the captured context, so the later Forms update
                // happens there. The languageCode field is the one LanguageCode has just set.
                var (formItems, retrieverOperationDetail, formLoadState) = await _formSchemaRetriever
                    .RetrieveFormItemsForUserContext(languageCode)
                    .ConfigureAwait(true);

                // A non-OK load state goes to IsFormLoadOkay, and the connection toast appears
                // only when the state is OK but the retriever reported an error; either way the
                // method goes on with whatever items came back.
                if (formLoadState != FormRetriever.FormLoadState.LoadOk)
                {
                    _loadFormWorkflow.IsFormLoadOkay(formLoadState);
                }
                else if (retrieverOperationDetail.IsError)
                {
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                }

                // Items that fail partial population trigger alerts, but the list is still built
                // from all returned items.
                var (hasFailedForms, failedFormItems) = _formSchemaRetriever.PartiallyPopulateForms(formItems);

                if (hasFailedForms)
                {
                    _loadFormWorkflow.ShowLoadFormsFailureAlerts(failedFormItems);
                }

                var cleanedFormItems = GetCleanFormItems(formItems);

                GroupFormsByState(cleanedFormItems);
            }
            catch (OperationCanceledException exception)
            {
                _loggingService?.Warn($"PopulateUI=>: {exception.Message}");
                _loggingService?.Debug($"PopulateUI=>: {exception.StackTrace}");
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Keeps only items with a non-empty Title, e.g. titles "A", "" and null leave just the "A"
        /// item.
        /// </summary>
        private IList<FormItem> GetCleanFormItems(IList<FormItem> formItems) =>
            formItems.Where(item => !String.IsNullOrEmpty(item.Title)).ToList();

        private void GroupFormsByState(IList<FormItem> formItems)
        {
            // An empty list returns early and leaves Forms as it was, which is still null on a
            // first load.
            if (formItems.Count() < 1)
            {
                return;
            }

            // Sorting first makes the groups appear in ascending StatusForUI order, since GroupBy
            // keeps the order in which keys are first met: statuses 2, 0, 2 give groups 0 with one
            // item and 2 with two.
            formItems = formItems.OrderBy(item => item.StatusForUI)
                .ToList();

            var grouping = formItems.GroupBy(item => item.StatusForUI)
                .Select(itemGrouped => new Grouping<int, FormItem>(itemGrouped.Key, itemGrouped));

            // Replacing the whole collection raises a single PropertyChanged, so the bound list
            // redraws once.
            Forms = new ObservableCollection<Grouping<int, FormItem>>(grouping);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
