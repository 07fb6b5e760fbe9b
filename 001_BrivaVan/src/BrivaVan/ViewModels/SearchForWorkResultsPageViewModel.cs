/*
 * Shows the work summaries from a search-for-work result and loads more of them on request. The
 * first navigation to the page stores the result, the searched finish date and the distance from
 * the navigation parameters. Later navigations keep those values and may pass back a WorkSummary,
 * which is then removed from the list. RetrieveMoreItems asks the workflow for the next window of
 * work, starting from the start date of the most recent result. Each non-empty response replaces
 * the stored result, so the following request moves on from there. Once that start date reaches
 * the searched finish date, a single LastItem entry closes the list instead of another fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using BrivaVan.Features.SearchForWork;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.SearchForWork;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// View Model for the Search For Work Results Page
    /// </summary>
    public class SearchForWorkResultsPageViewModel : BindableBase, INavigationAware
    {
        private readonly ILoggingService _loggingService;
        private readonly IAlertService _alertService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly INetworkManager _networkManager;
        private readonly ISearchForWorkWorkflow _searchForWorkWorkflow;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Starts as an empty collection rather than null, so SetupUI's Count == 0 test fills it
        /// from the first result and bound views always have a collection.
        /// </summary>
        private ObservableCollection<WorkSummary> _workSummaries = new ObservableCollection<WorkSummary>();
        private bool _alreadyHandlingTap = false;

        #region Constructors
        [InjectionConstructor]
        public SearchForWorkResultsPageViewModel(ILoggingService loggingService,
            IActivityIndicatorService activityIndicatorService,
            INetworkManager networkManager,
            ISearchForWorkWorkflow searchForWorkWorkflow,
            INavigationService navigationService,
            IAlertService alertService,
            IConfigurationManager configurationManager)
        {
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _networkManager = networkManager;
            _searchForWorkWorkflow = searchForWorkWorkflow;
            _navigationService = navigationService;
            _alertService = alertService;
            _configurationManager = configurationManager;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Replaced by RetrieveMoreItems with each non-empty response, so its StartDate tracks the
        /// latest fetched window rather than the first search.
        /// </summary>
        private SearchForWorkResult SearchForWorkResults { get; set; }
        private DateTime StartDate { get; set; }
        /// <summary>
        /// The finish date of the original search; RetrieveMoreItems stops fetching once the latest
        /// result's start date reaches it.
        /// </summary>
        private DateTime FinishDate { get; set; }
        /// <summary>
        /// Search radius read on first navigation and passed unchanged to each RetrieveWorkItems
        /// call.
        /// </summary>
        private int Distance { get; set; }
        public ObservableCollection<WorkSummary> WorkSummaries
        {
            get { return _workSummaries; }
            set { SetProperty(ref _workSummaries, value); }
        }
        /// <summary>
        /// Read from configuration on every get, not cached.
        /// </summary>
        public string BackgroundColor => _configurationManager.Config.ThemeColours.Background;
        /// <summary>
        /// Set true while a navigation or a load-more request is in progress and reset in each
        /// finally block; SetProperty raises a change notification for it.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }
        #endregion

        #region Methods

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only the first arrival reads the search parameters; returning to this page keeps the
            // stored result and any summaries already loaded.
            if (SearchForWorkResults == null)
            {
                SearchForWorkResults = parameters.GetValue<SearchForWorkResult>("SearchForWorkResults");
                this.StartDate = parameters.GetValue<DateTime>("SearchForWorkStartDate");
                this.FinishDate = parameters.GetValue<DateTime>("SearchForWorkFinishDate");
                this.Distance = parameters.GetValue<int>("SearchForWorkDistance");
            }

            WorkSummary submittedWork = null;

            // A WorkSummary parameter marks an item that was submitted elsewhere; it is passed on
            // so SetupUI can drop it from the list.
            if (parameters.ContainsKey("WorkSummary"))
            {
                submittedWork = parameters.GetValue<WorkSummary>("WorkSummary");
            }

            SetupUI(submittedWork);
        }

        /// <summary>
        /// Populate the Work Summaries observable collection that was retrieved in the 
        /// NavigatedTo method
        /// </summary>
        private void SetupUI(WorkSummary SubmittedWork)
        {
            if (this.SearchForWorkResults?.SearchForWorkModel?.WorkSummaries != null)
            {
                // Filled only while empty, so navigating back does not discard items appended by
                // RetrieveMoreItems.
                if (WorkSummaries == null || WorkSummaries.Count == 0)
                {
                    WorkSummaries = new ObservableCollection<WorkSummary>(this.SearchForWorkResults.SearchForWorkModel.WorkSummaries);
                }
            }

            if (SubmittedWork != null && WorkSummaries != null && WorkSummaries.Count > 0)
            {
                // Remove matches using WorkSummary's equality; if nothing matches, the list is
                // unchanged.
                WorkSummaries.Remove(SubmittedWork);
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Navigate to the WorkSummary
        /// </summary>
        /// <param name="wSummary"></param>
        public async void NavigateToRequestForWorkPage(WorkSummary wSummary)
        {
            // Regardless, Null or otherwise make sure that we dont navigate
            // to this page again while we are processing an item. 
            try
            {
                // The flag and indicator are set even for a null summary, and the finally block
                // resets both whether navigation completes or throws.
                AlreadyHandlingTap = true;
                _activityIndicatorService.ShowLoading(true);
                if (wSummary != null)
                {
                    var parameters = new NavigationParameters();
                    parameters.Add("WorkSummary", wSummary);
                    await _navigationService.NavigateAsync("RequestForWorkPage", parameters);
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Retrieve more items
        /// </summary>
        public async void RetrieveMoreItems()
        {
            AlreadyHandlingTap = true;

            try
            {
                // Once the latest result starts at or after the searched finish date there is
                // nothing left to fetch; the return below still runs the finally block, which
                // resets the flag and the indicator.
                if (SearchForWorkResults?.SearchForWorkModel?.StartDate >= this.FinishDate)
                {
                    if (WorkSummaries?.Count > 0)
                    {
                        // Checks the last entry so repeated calls add only one LastItem marker.
                        if(WorkSummaries[WorkSummaries.Count - 1].Type != SummaryType.LastItem)
                        {
                            var item = new WorkSummary();
                            item.Type = SummaryType.LastItem;
                            WorkSummaries.Add(item);
                        } 
                    }
                    
                    return;
                }
                // Create the start period for new work items
                this._activityIndicatorService.ShowLoading(true);

                if (_networkManager.CanAccessWebservice(true))
                {
                    // Start from the last search start date, without seconds
                    DateTime startDt = new DateTime(SearchForWorkResults.SearchForWorkModel.StartDate.Year,
                        SearchForWorkResults.SearchForWorkModel.StartDate.Month,
                        SearchForWorkResults.SearchForWorkModel.StartDate.Day,
                        SearchForWorkResults.SearchForWorkModel.StartDate.Hour,
                        SearchForWorkResults.SearchForWorkModel.StartDate.Minute, 0);

                    // A window that has already started is moved to five minutes from now with the
                    // seconds kept, e.g. at 10:00:20 UTC it becomes 10:05:20.
                    if (startDt <= DateTime.UtcNow)
                    {
                        startDt = DateTime.UtcNow.AddMinutes(5);
                    }

                    // Create the end date
                    DateTime endDt = new DateTime(SearchForWorkResults.SearchForWorkModel.FinishDate.Year,
                                                  SearchForWorkResults.SearchForWorkModel.FinishDate.Month,
                                                  SearchForWorkResults.SearchForWorkModel.FinishDate.Day,
                                                  SearchForWorkResults.SearchForWorkModel.FinishDate.Hour,
                                                  SearchForWorkResults.SearchForWorkModel.FinishDate.Minute, 0);

                    // An end at or before the start becomes one day after the start, e.g. a start
                    // of 10:05 with a finish of 09:00 gives an end of 10:05 the next day.
                    if (endDt <= startDt)
                    {
                        endDt = startDt.AddDays(1);
                    }
                    
                    var searchForWorkResults = await this.RetrieveWorkItems(startDt, endDt);

                    if (!searchForWorkResults.OperationDetail.IsError)
                    {
                        // On success ResponseObject is cast to SearchForWorkResult; only a
                        // response with at least one summary changes the page.
                        if (((SearchForWorkResult)searchForWorkResults.ResponseObject).SearchForWorkModel?.WorkSummaries?.Count > 0)
                        {
                            this.SearchForWorkResults = (SearchForWorkResult)searchForWorkResults.ResponseObject;
                            // Items are appended one by one to the existing collection, so bound
                            // views receive an add notification per item.
                            foreach (var wSummary in SearchForWorkResults?.SearchForWorkModel?.WorkSummaries)
                            {
                                this.WorkSummaries.Add(wSummary);
                            }
                        }
                        else
                        {
                            // An empty response leaves both the stored result and the list
                            // unchanged.
                            await _alertService.DisplayAlertWithTitle("No work available");
                        }
                    }
                    else
                    {
                        await _alertService.CheckAndDisplayAlertIfError(searchForWorkResults.OperationDetail, true);
                    }
                }
                else
                {
                    // Shown when CanAccessWebservice reports the web service unreachable; no
                    // request is made.
                    await _alertService.DisplayAlertForCode(715);
                }
            }
            catch (OperationCanceledException canceledEx)
            {
                // Cancellation is logged as a warning and not shown to the user; other exception
                // types are not caught here.
                _loggingService.Warn($"Operation canceled exception SearchForWork {canceledEx.Message}");
            }
            finally
            {
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        public async Task<OperationResult> RetrieveWorkItems(DateTime startDt, DateTime endDt)
        {
            // Dates are sent to the workflow as 24-hour yyyy-MM-dd HH:mm:ss strings, together with
            // the configured employee id and the stored Distance; ConfigureAwait(true) resumes on
            // the captured context.
            OperationResult operationResult = await _searchForWorkWorkflow.RetrieveWorkItems(_configurationManager.PortalConfigResponseData.EmployeePortalConfig.Employee.Id.ToString(),
    startDt.ToString("yyyy-MM-dd HH:mm:ss"),
    endDt.ToString("yyyy-MM-dd HH:mm:ss"),
    Distance).ConfigureAwait(true);
            return operationResult;
        }

        #endregion
    }
}
