/*
 * View model for requesting a work item. It receives a WorkSummary through navigation parameters,
 * lets the user add comments, and submits them through the search-for-work workflow. RequestWork
 * checks network access, calls GetRequestForWorkResult, alerts on the outcome and, after a
 * successful save, goes back while passing the same WorkSummary. AlreadyHandlingTap disables the
 * command while a request is in flight.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Features.SearchForWork;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.SearchForWork;
using BrivaVan.Settings;
using Unity;
using IActivityIndicatorService = BrivaVan.Interfaces.IActivityIndicatorService;
using IConfigurationManager = BrivaVan.Interfaces.IConfigurationManager;
using ITranslator = BrivaVan.Interfaces.ITranslator;

namespace BrivaVan.ViewModels
{
    public class RequestForWorkPageViewModel : BindableBase, INavigationAware
    {
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly INetworkManager _networkManager;
        private readonly ISearchForWorkWorkflow _searchForWorkWorkflow;
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ITranslator _translator;
        private WorkSummary _workSummary;
        private string _comments = string.Empty;
        private bool _alreadyHandlingTap;
        
        /// <summary>
        /// Marks this as the constructor Unity uses when resolving the view model.
        /// </summary>
        [InjectionConstructor]
        public RequestForWorkPageViewModel
        (
            IActivityIndicatorService activityIndicatorService,
            INetworkManager networkManager,
            ISearchForWorkWorkflow searchForWorkWorkflow,
            INavigationService navigationService,
            IAlertService alertService,
            IConfigurationManager configurationManager,
            ITranslator translator)
        {
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _searchForWorkWorkflow = searchForWorkWorkflow;
            _navigationService = navigationService;
            _alertService = alertService;
            _configurationManager = configurationManager;
            _translator = translator;
        }
       
        public WorkSummary WorkSummary
        {
            get => _workSummary;
            set => SetProperty(ref _workSummary, value);
        }

        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }
        
        private DelegateCommand _requestWorkCommand;
        public DelegateCommand RequestWorkCommand =>
            _requestWorkCommand ?? (_requestWorkCommand = new DelegateCommand(RequestWork,
                                                () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Replaces the summary on every navigation to the page; the commands below read its
            // Type and Id.
            WorkSummary= parameters.GetValue<WorkSummary>("WorkSummary");
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Async void command handler. The finally block always clears the tap flag and hides the
        /// loader, whether the request succeeds, fails or throws.
        /// </summary>
        public async void RequestWork()
        {
            try
            {
                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true);  
                // When the web service cannot be reached, only alert 715 is shown and no request
                // is sent.
                if (_networkManager.CanAccessWebservice(true))
                {
                    var result = await GetRequestForWorkResult();
                    if (!result.OperationDetail.IsError)
                    {
                        // A call without an error can still report a failed save, which shows
                        // SubmissionFailed and stays on the page.
                        if (((SaveResult)result.ResponseObject).IsSuccess)
                        {
                            await _alertService.DisplayAlertWithTitle(_translator.GetValue("SuccessfullySubmitted"), null);
                            // The summary is handed back so the previous page receives it on
                            // return.
                            var navigationParams = new NavigationParameters {{"WorkSummary", WorkSummary}};
                            await _navigationService.GoBackAsync(navigationParams);
                        }
                        else
                        {
                            await _alertService.DisplayAlertWithTitle(_translator.GetValue("SubmissionFailed"), null);
                        }
                    }
                    else
                    {
                        await _alertService.CheckAndDisplayAlertIfError(result.OperationDetail, true);
                    }
                }
                else
                {
                    await _alertService.DisplayAlertForCode(715);
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        public async System.Threading.Tasks.Task<OperationResult> GetRequestForWorkResult()
        {
            // Exactly one of the two ids is filled. For example, a RosterShift summary with Id 42
            // sends "42" as the shift id and null as the event id. Other summary types send null
            // for both.
            return await _searchForWorkWorkflow.RequestWorkItem(
                _configurationManager.PortalConfigResponseData.EmployeePortalConfig.Employee.Id.ToString(),
                WorkSummary.Type == SummaryType.RosterShift ? WorkSummary.Id.ToString() : null,
                WorkSummary.Type == SummaryType.Event ? WorkSummary.Id.ToString() : null, Comments).ConfigureAwait(true);
        }
    }
}
