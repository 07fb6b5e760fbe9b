/*
 * Backs a search-for-work page with its distance choices, date and time picker ranges and
 * defaults, and a submit command. OnNavigatingTo fills these values, and the page binds to the
 * properties. SubmitSearch runs through the command, which stays disabled while a submit is in
 * progress. It checks connectivity, then awaits RefreshEmployeePortalCheck, which sets
 * _portalAccessDenied for it to read straight after. It then builds start and finish date-times
 * and a distance, asks the workflow for work, and either navigates to the results page with
 * parameters or shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Features.EmployeePortal;
using BrivaVan.Features.SearchForWork;
using BrivaVan.Interfaces;
using BrivaVan.Models.Config;
using BrivaVan.Models.SearchForWork;
using Unity;

namespace BrivaVan.ViewModels
{
	public class SearchForWorkPageViewModel : BindableBase, INavigationAware
    {
        readonly ILoggingService _loggingService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly INetworkManager _networkManager;
        private readonly ISearchForWorkWorkflow _searchForWorkWorkflow;
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IConfigurationManager _configurationManager;
        private readonly ITranslator _translator;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IEmployeePortalWorkflow _employeePortalWorkflow;

		/// <summary>
		/// Held as strings so "Any" can sit beside the numbers; SubmitSearch turns the chosen entry
		/// into an int.
		/// </summary>
		IList<string> _distances;
		string _selectedDistance;

        TimeSpan _startTimeValue;
        /// <summary>
        /// Min and max start at the full DateTime range; SetupDatePickers narrows them, and each
        /// max stays at MaxValue when the configured range is zero or negative.
        /// </summary>
        DateTime _startMinDateTimeValue = DateTime.MinValue;
        DateTime _startMaxDateTimeValue = DateTime.MaxValue;
        DateTime _startDateTimeValue;

        TimeSpan _finishTimeValue;
        DateTime _finishMinDateTimeValue = DateTime.MinValue;
        DateTime _finishMaxDateTimeValue = DateTime.MaxValue;
        DateTime _finishDateTimeValue;

        /// <summary>
        /// True from the start of SubmitSearch until its finally block, and the command's
        /// CanExecute reads it, so a second tap during a search is refused.
        /// </summary>
        bool _alreadyHandlingTap;
        /// <summary>
        /// Set only by RefreshEmployeePortalCheck and read by SubmitSearch right after that call;
        /// it is reset at the start of each check so an earlier denial does not carry over.
        /// </summary>
        bool _portalAccessDenied;
        string _dateFormat;

        DelegateCommand _submitSearchCommand;

		[InjectionConstructor]
		public SearchForWorkPageViewModel(ILoggingService loggingService,
                               IActivityIndicatorService activityIndicatorService,
			                   INetworkManager networkManager,
			                   ISearchForWorkWorkflow searchForWorkWorkflow,
			                   INavigationService navigationService,
                               IAlertService alertService,
			                   IConfigurationManager configurationManager,
			                   ITranslator translator,
                               IApplicationProperties applicationProperties,
                               IEmployeePortalWorkflow employeePortalWorkflow)
			  
		{

            _loggingService = loggingService;

            _activityIndicatorService = activityIndicatorService;

            _networkManager = networkManager;

            _searchForWorkWorkflow = searchForWorkWorkflow;
            _navigationService = navigationService;
            _alertService = alertService;
            _configurationManager = configurationManager;
            _translator = translator;
            _applicationProperties = applicationProperties;
            _employeePortalWorkflow = employeePortalWorkflow;
        }

		public void OnNavigatedFrom(INavigationParameters parameters)
		{

		}

		public void OnNavigatedTo(INavigationParameters parameters)
		{


		}
		/// <summary>
		/// Runs on every navigation to the page, so all selections are reset to their defaults each
		/// time.
		/// </summary>
		public void OnNavigatingTo(INavigationParameters parameters)
		{
            SetupDistances();
            SetupDatePickers();
            SetupTimePickers();
		}

        void SetupDistances()
		{
			AvailableDistances = new List<string>
            {
                "5",
                "10",
                "20",
                "30",
                "40",
                "50",
                "75",
                "100", 
                "Any"
            };
			// Defaults to the first entry, "5".
			SelectedDistance = AvailableDistances[0];
		}

        /// <summary>
        /// Falls back to 30 when any link in the config chain is null. With 30, both max dates
        /// become UtcNow plus 29 days.
        /// </summary>
        int PortalSearchForWorkDateRange => _configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Settings?.SearchForEventWorkRange ?? 30;

        void SetupDatePickers()
        {
            // Display format for the pickers only; SubmitSearch sends dates to the workflow in a
            // different format.
            DateFormat = "dd-MM-yyyy";

            // Start dates
            StartMinDateTimeValue = DateTime.UtcNow;
            if (PortalSearchForWorkDateRange > 0)
            {
                StartMaxDateTimeValue = DateTime.UtcNow.AddDays(PortalSearchForWorkDateRange - 1);
            }
            StartDateTimeValue = DateTime.UtcNow;

            // Finish dates
            FinishMinDateTimeValue = DateTime.UtcNow.AddDays(1);
            if (PortalSearchForWorkDateRange > 0)
            {
                FinishMaxDateTimeValue = DateTime.UtcNow.AddDays(PortalSearchForWorkDateRange - 1);
            }
            FinishDateTimeValue = DateTime.UtcNow.AddDays(1);
         }

        void SetupTimePickers()
        {
            // Start time defaults to the current local time
            StartTimeValue = new TimeSpan(DateTime.UtcNow.ToLocalTime().Hour, DateTime.UtcNow.ToLocalTime().Minute, 0);

            // Finish timepicker defaults to 23:59
            FinishTimeValue = new TimeSpan(23, 59, 59);
        }

        public IList<string> AvailableDistances
        {
            get { return this._distances; }
            set { SetProperty(ref _distances, value); }
        }

        public string SelectedDistance
        {
            get { return this._selectedDistance; }
            set { SetProperty(ref _selectedDistance, value); }
        }

        public TimeSpan StartTimeValue {
            get { return this._startTimeValue; }
            set { SetProperty(ref _startTimeValue, value); }
        }

        public DateTime StartDateTimeValue
        {
            get { return this._startDateTimeValue; }
            set { SetProperty(ref _startDateTimeValue, value); }
        }

        public DateTime StartMinDateTimeValue
        {
            get { return this._startMinDateTimeValue; }
            set { SetProperty(ref _startMinDateTimeValue, value); }
        }

        public DateTime StartMaxDateTimeValue
        {
            get { return this._startMaxDateTimeValue; }
            set { SetProperty(ref _startMaxDateTimeValue, value); }
        }

        public TimeSpan FinishTimeValue
        {
            get { return this._finishTimeValue; }
            set { SetProperty(ref _finishTimeValue, value); }
        }

        public DateTime FinishDateTimeValue
        {
            get { return this._finishDateTimeValue; }
            set { SetProperty(ref _finishDateTimeValue, value); }
        }

        public DateTime FinishMinDateTimeValue
        {
            get { return this._finishMinDateTimeValue; }
            set { SetProperty(ref _finishMinDateTimeValue, value); }
        }

        public DateTime FinishMaxDateTimeValue
        {
            get { return this._finishMaxDateTimeValue; }
            set { SetProperty(ref _finishMaxDateTimeValue, value); }
        }

        /// <summary>
        /// Private, but SetProperty still raises the change notification that the command's
        /// ObservesProperty listens to.
        /// </summary>
        bool AlreadyHandlingTap
        {
            get { return this._alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        public string DateFormat
        {
            get { return this._dateFormat; }
            set { SetProperty(ref _dateFormat, value); }
        }

        public DelegateCommand SubmitSearchCommand {
            // Created once on first read; ObservesProperty makes the command raise
            // CanExecuteChanged whenever AlreadyHandlingTap changes, so the button re-enables
            // after the finally block.
            get { return this._submitSearchCommand ?? (this._submitSearchCommand = new DelegateCommand(SubmitSearch, () => !this.AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// Only OperationCanceledException is caught; any other exception leaves this async void
        /// method after the finally block has run.
        /// </summary>
        public async void SubmitSearch()
        {
            AlreadyHandlingTap = true;
            try
            {
                _activityIndicatorService?.ShowLoading(true);

                // The == true test treats a null network manager like no connection, which leads
                // to the 715 alert.
                if (this._networkManager?.CanAccessWebservice() == true)
                {
                    // Check the employee portal config is valid and up to date
                    await RefreshEmployeePortalCheck();
                    if (_portalAccessDenied)
                    {
                        // Returning inside the try still runs finally, so the loading indicator is
                        // hidden and the command is re-enabled.
                        return;
                    }

                    // The date comes from the date picker and the time from the time picker, with
                    // seconds zeroed; for example, the 12th with 09:30 gives 09:30:00 on the 12th.
                    var startDate = new DateTime(StartDateTimeValue.Year, StartDateTimeValue.Month, StartDateTimeValue.Day,
                                                 StartTimeValue.Hours, StartTimeValue.Minutes, 0);
                    // A start at or before now is moved five minutes ahead; for example, at 14:00
                    // a chosen 13:50 today becomes 14:05.
                    if (startDate <= DateTime.Now)
                    {
                        startDate = DateTime.Now.AddMinutes(5);
                    }

                    var finishDate = new DateTime(FinishDateTimeValue.Year, FinishDateTimeValue.Month, FinishDateTimeValue.Day,
                                                 FinishTimeValue.Hours, FinishTimeValue.Minutes, 0);
                    // Initial search give 1 working day
                    if (finishDate <= startDate) {
                        // For example, a start of 14:05 with a finish of 10:00 on the same day
                        // gives a finish of 14:05 the next day.
                        finishDate = startDate.AddDays(1);
                    }

                    // "Any" and a null selection both map to 9999; any other entry is parsed with
                    // int.Parse, which throws FormatException on non-numeric text, and that
                    // exception is not caught here.
                    var distance = SelectedDistance?.Equals("Any") == true ? 9999 : int.Parse(SelectedDistance ?? "9999");

					// The employee id is null when any link of the config chain is null. Dates are
					// sent in 24-hour "yyyy-MM-dd HH:mm:ss" form. ConfigureAwait(true) resumes on
					// the captured context, which the following property changes and navigation
					// rely on.
					var result = await _searchForWorkWorkflow.RetrieveWorkItems(_configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Employee?.Id.ToString(), 
                                                                                startDate.ToString("yyyy-MM-dd HH:mm:ss"), 
                                                                                finishDate.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                                distance).ConfigureAwait(true);

                    // The comparison with false also rejects a null OperationDetail, so such a
                    // result goes to the error branch.
                    if (result != null && result.OperationDetail?.IsError == false)
                    {
                        // A direct cast, so a ResponseObject of another type throws
                        // InvalidCastException, while null passes through as null.
                        var searchResult = (SearchForWorkResult)result.ResponseObject;

                        // A null model or list makes the comparison false, so it shows the no-work
                        // alert just as an empty list does.
                        if (searchResult != null && searchResult.SearchForWorkModel?.WorkSummaries?.Count > 0)
                        {
                            // Navigate to search work results page
                            var parameters = new NavigationParameters
                            {
                                { "SearchForWorkResults", (SearchForWorkResult)result.ResponseObject },
                                { "SearchForWorkStartDate", startDate },
                                { "SearchForWorkFinishDate", finishDate },
                                { "SearchForWorkDistance", distance},
                            };

                            await _navigationService.NavigateAsync("SearchForWorkResultsPage", parameters);
                        }
                        else
                        {
                            await _alertService.DisplayAlertWithTitle(_translator.GetValue("NoWorkAvailable"));
                        }
                    }
                    else
                    {
                        // result may be null here, in which case a null detail is passed on.
                        await _alertService.CheckAndDisplayAlertIfError(result?.OperationDetail);
                    }
                }
                else
                {
                    await _alertService.DisplayAlertForCode(715);
                }
            }
            catch (OperationCanceledException opCanExcp)
            {
                // Logged as a warning and not rethrown; the finally block still resets the page.
                _loggingService.Warn($"Operation canceled exception SearchForWork {opCanExcp.Message}");
            }
            finally
            {
                this.AlreadyHandlingTap = false;
                _activityIndicatorService?.ShowLoading(false);

            }
        }


        /// <summary>
        /// Re-fetches the portal config at most once per 24 hours, judged by a stored UTC
        /// timestamp, and checks the search access rights only when it does re-fetch.
        /// </summary>
        async Task RefreshEmployeePortalCheck()
        {
            // Refresh Portal Config data from the API
            // Refresh once a day
            // Check the validity of the config, check if employee is valid and has appropriate rights 

            _portalAccessDenied = false;

            // Is the Portal Config current?
            var dayAgoDt = DateTime.UtcNow.AddHours(-24);
            var portalExpireDt = DateTime.MinValue;
            // When _applicationProperties is null, portalExpireDt stays at MinValue, which counts
            // as expired below.
            if (_applicationProperties?.GetValueForKeyWithDefault("EmployeePortalConfigExpireDt", DateTime.MinValue) != null)
            {
                portalExpireDt = (DateTime)_applicationProperties?.GetValueForKeyWithDefault("EmployeePortalConfigExpireDt", DateTime.MinValue);
            }

            // If 24 hours has elapsed refresh the data
            if (portalExpireDt <= dayAgoDt)
            {
                // When this is false, no timestamp is saved and access is not denied, so the
                // search goes ahead and the next submit tries the refresh again.
                var isValidEmployeeRetrieved = await _employeePortalWorkflow.GetEmployeePortalConfig();

                // Refresh the Expire Dt
                if (isValidEmployeeRetrieved)
                {
                    // The timestamp is saved before the rights check, so for the next 24 hours
                    // both the refresh and the check are skipped.
                    _applicationProperties.SaveProperty("EmployeePortalConfigExpireDt", DateTime.UtcNow);

                    // Check for access rights from the data retrieved
                    if (_configurationManager.PortalConfigResponseData?.EmployeePortalConfig?.Access?.DiaryAccessFlags == null ||
                        (!_configurationManager.PortalConfigResponseData.EmployeePortalConfig.Access.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForWork) &&
                        !_configurationManager.PortalConfigResponseData.EmployeePortalConfig.Access.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForEventWork) &&
                        !_configurationManager.PortalConfigResponseData.EmployeePortalConfig.Access.DiaryAccessFlags.HasFlag(DiaryAccessFlags.SearchForDutyGiveAwayWork)))
                    {
                        _portalAccessDenied = true;
                        await _alertService.DisplayAlertWithTitle(_translator.GetValue("NotAccessible"));
                        // Navigate back
                        await _navigationService.GoBackAsync();
                    }
                }
            }
        }
	}
}
