/*
 * Backs a settings screen that loads stored preferences into bindable properties, writes most
 * changes back through the application properties store, and reacts to sync progress. Values are
 * read in the constructor and again in RefreshUI on each navigation to the page. Language, GPS
 * accuracy, scan mode and service options are saved as soon as their setters run, while the toast
 * and GPS timer values are saved only in OnNavigatedFrom. Sync event handlers are attached in
 * OnNavigatedTo and removed in OnNavigatedFrom, so those two calls must stay paired. The reset and
 * save commands share one busy flag, so while either is running both are blocked.
 */
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Linq.Expressions;
using Acr.UserDialogs;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Resources;
using BrivaVan.Data;
using BrivaVan.Utilities;
using BrivaVan.Settings;

namespace BrivaVan.ViewModels
{
    public class SettingsPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IResourceDictionaryCreator _resourceDictionaryCreator;
        private readonly ILoggingService _loggingService;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ISyncService _syncService;
        private readonly IApplicationSyncStatus _applicationSyncStatus;
        private readonly ICredentials _credentials;
        private readonly IAlertService _alertService;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IDependencyServiceWrapper _dependencyServiceWrapper;
        private readonly IActivityIndicatorService _activityIndicatorService;

        /// <summary>
        /// Candidate values for the GPS accuracy picker; SelectedGPSAccuracy is an index into this
        /// list, and the stored setting is the value at that index.
        /// </summary>
        private List<int> GPSAccuracyRangeList = new List<int>() { 25, 50, 100, 200, 500 };
        private bool _isMultiUserModeAndNFCSupported;

        private bool _updateConfigIsEnabled;

        private DelegateCommand _updateConfigCommand;
        private string _thumbColor;
        private string _sliderBackgroundColor;
        private int _toastTimeoutValue;
        private int _gpsTimerValue;
        private int _selectedLanguage;
        private int _selectedGPSAccuracy;
        private DelegateCommand<ItemTappedEventArgs> _syncDbCommand;

        private bool _isSyncButtonEnabled;
        private bool _syncButtonVisibility;
        /// <summary>
        /// Overwritten in the constructor by SetInitialSyncButton, so this transparent value only
        /// exists until construction finishes.
        /// </summary>
        private string _syncButtonBackgroundColor = "#00FFFFFF";
        private string _sinEntry;
        private bool _isIdCardScan;
        private bool _isQRCodeScan;
        private bool _allowService;
        private bool _showAllowServiceOption;
        /// <summary>
        /// Busy flag shared by ResetDataSyncCommand and SaveCommand; both CanExecute checks read
        /// it, so one command running disables both.
        /// </summary>
        private bool _alreadyHandlingTap;
        private DelegateCommand _resetDataSyncCommand;
        private bool _resetDataSyncIsEnabled;
        private DelegateCommand _saveCommand;

        public SettingsPageViewModel(INavigationService navigationService,
                                     IResourceDictionaryCreator resourceDictionaryCreator,
                                     ILoggingService loggingService,
                                     IApplicationProperties applicationProperties,
                                     ISyncService syncService,
                                     IApplicationSyncStatus applicationSyncStatus,
                                     IAlertService alertService,
                                     IConfigurationManager configurationManager,
                                     ICredentials credentials,
                                     IDependencyServiceWrapper dependencyServiceWrapper,
                                     IActivityIndicatorService activityIndicatorService)
        {
            _navigationService = navigationService;
            _configurationManager = configurationManager;
            _resourceDictionaryCreator = resourceDictionaryCreator;
            _loggingService = loggingService;
            _applicationProperties = applicationProperties;
            _syncService = syncService;
            _applicationSyncStatus = applicationSyncStatus;
            _credentials = credentials;
            _alertService = alertService;
            _activityIndicatorService = activityIndicatorService;

            // Runs first so the sync button and reset button states match the current sync status
            // before any binding reads them.
            SetInitialSyncButton();

            // Assigned to the field, not the property, so construction does not run
            // SetYourLanguage, which would save properties and possibly navigate.
            _selectedLanguage = GetLanguageIndex();

            var GPSAccuracy = (int)_applicationProperties.GetValueForKeyWithDefault("GPSAccuracyRange", 25, false);
            var GPSAccuracyIndex = GPSAccuracyItems.IndexOf(GPSAccuracy);
            // Goes through the setter, which saves the value back, so an unknown stored value is
            // replaced; e.g. a stored 30 is not in the list, IndexOf gives -1, the index becomes 0
            // and 25 is saved.
            SelectedGPSAccuracy = GPSAccuracyIndex < 0 ? 0 : GPSAccuracyIndex;

            _showAllowServiceOption = DisplayAllowServiceOption();

            _dependencyServiceWrapper = dependencyServiceWrapper;
            // Must come after the wrapper assignment above; RefreshUI later reads IsAvailable on
            // this scanner service.
            _nfcScannerService = _dependencyServiceWrapper.Get<INfcScannerService>();

            // These setters are mutually exclusive and save as they go: if both keys are stored
            // true, setting IsIdCardScan clears and saves IsQRCodeScan as false, so the next line
            // reads false and ID card scan wins.
            IsIdCardScan = (bool)_applicationProperties.GetValueForKeyWithDefault("IsIdCardScan", false, true);
            IsQRCodeScan = (bool)_applicationProperties.GetValueForKeyWithDefault("IsQRCodeScan", false, true);

            // The button is enabled only while ReadyToCallConfigAPI is stored false; a missing key
            // defaults to true, which leaves it disabled.
            UpdateConfigIsEnabled = !(bool)_applicationProperties.GetValueForKeyWithDefault("ReadyToCallConfigAPI", true, true);

            if (_showAllowServiceOption)
            {
                // Only loaded when the key exists; otherwise the option is hidden and
                // _allowService stays false.
                _allowService = GetAllowServiceAppProp();
            }
        }

        private bool GetAllowServiceAppProp()
        {
            // The ContainsKey check runs first, so GetValueForKey is only called for a key that is
            // present.
            return DisplayAllowServiceOption() && (bool)_applicationProperties.GetValueForKey("AllowService");
        }

        private bool DisplayAllowServiceOption()
        {
            return _applicationProperties.ContainsKey("AllowService");
        }

        public bool IsMultiUserModeAndNFCSupported
        {
            get { return _isMultiUserModeAndNFCSupported; }
            set { SetProperty(ref _isMultiUserModeAndNFCSupported, value); }
        }

        public string UpdateConfigBackgroundColor => _configurationManager.Config.ThemeColours.Main;

        public bool UpdateConfigIsEnabled
        {
            get
            {
                return _updateConfigIsEnabled;
            }
            set
            {
                SetProperty(ref _updateConfigIsEnabled, value);
            }
        }

        public DelegateCommand UpdateConfigCommand =>
            _updateConfigCommand ?? (_updateConfigCommand = new DelegateCommand(UpdateConfig));

        private void SetToastTimeoutValue()
        {
            //safety. always have a fallback
            ToastTimeoutValue = (int)_applicationProperties.GetValueForKeyWithDefault("ToastTimeoutValue", 15, true);
        }

        private void SetGpsCaptureTimerValue()
        {
            //safety. always have a fallback
            GpsTimerValue = (int)_applicationProperties.GetValueForKeyWithDefault("GpsCaptureTimer", 30, true);
        }

        private void SaveGpsCaptureTimer(int gpsCaptureTimer)
        {
            _applicationProperties.SaveProperty("GpsCaptureTimer", gpsCaptureTimer, true);
        }

        private void SaveToastTimeoutValue(int timeoutValue)
        {
            _applicationProperties.SaveProperty("ToastTimeoutValue", timeoutValue, true);
        }

        /// <summary>
        /// Sets the flag that the constructor reads, so the button stays disabled on later visits
        /// until something stores the flag as false again.
        /// </summary>
        private void UpdateConfig()
        {
            _applicationProperties.SaveProperty("ReadyToCallConfigAPI", true, true);
            UpdateConfigIsEnabled = false;
        }

        /// <summary>
        /// Applies the language at the given index of LanguagesList, which has the same order as
        /// Config.Languages, so the picker index and GetLanguageIndex agree.
        /// </summary>
        private async void SetYourLanguage(int index)
        {
            var strLanguage = LanguagesList[index].Code;
            if (!string.IsNullOrEmpty(strLanguage))
            {
                var initalLanguage = _configurationManager.DefaultLanguageCode; // this is to check if the language has been changed
                _configurationManager.DefaultLanguageCode = strLanguage;
                _resourceDictionaryCreator.SetLanguage();
                Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(strLanguage);
                AppResources.Culture = Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo;
                // Persists the new DefaultLanguageCode along with all other pending properties
                // before any navigation.
                _applicationProperties.SaveAllProperties();

                _loggingService.Trace("Language selected : " + Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.EnglishName);
                // Selecting the language already in use still reapplies the culture above, but
                // only a real change rebuilds the resources and reloads the home page.
                if (!initalLanguage.Equals(_configurationManager.DefaultLanguageCode)) // only navigate if the language is changed and not when selected the same language
                {
                    try
                    {
                        _resourceDictionaryCreator.SetResourceDictionary();
                        // The await only covers queuing the work on the main thread; exceptions
                        // thrown by the navigation itself are not seen by the outer catch, which
                        // is why the lambda has its own try/catch.
                        await Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                await _navigationService.NavigateAsync("app:///RootPage/HomePage");
                            }
                            catch (Exception ex)
                            {
                                _loggingService.Warn($"exception when navigating to home : {ex.Message}");
                                _loggingService.Debug($"exception when navigating to home : {ex.StackTrace}");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        _loggingService.Warn($"exception when navigating to home : {ex.Message}");
                        _loggingService.Debug($"exception when navigating to home : {ex.StackTrace}");
                    }
                }
            }
        }

        private int GetLanguageIndex()
        {
            // Looks up the saved language code in the configured list and falls back to the first
            // language when it is not found.
            var vIndex = _configurationManager.Config.Languages.Select(language => language.LanguageCode).ToList()
                .IndexOf(_configurationManager.DefaultLanguageCode);
            return vIndex >= 0 ? vIndex : 0;
        }

        /// <summary>
        /// Builds a new list on every read, showing each code's CultureInfo display name next to
        /// the code itself.
        /// </summary>
        public List<LanguageInfo> LanguagesList => _configurationManager.Config.Languages.Select(language =>
                new LanguageInfo(new CultureInfo(language.LanguageCode).DisplayName, language.LanguageCode)).ToList();

        public List<int> GPSAccuracyItems => GPSAccuracyRangeList;

        public string ThumbColor
        {
            get { return _thumbColor; }
            set
            {
                SetProperty(ref _thumbColor, value);
            }
        }

        public string SliderBackgroundColor
        {
            get { return _sliderBackgroundColor; }
            set
            {
                SetProperty(ref _sliderBackgroundColor, value);
            }
        }

        /// <summary>
        /// Zero and negative values are ignored, so the last positive value is kept; equal values
        /// skip SetProperty, so no change notification is raised.
        /// </summary>
        public int ToastTimeoutValue
        {
            get { return _toastTimeoutValue; }
            set
            {
                if (value > 0)
                {
                    if (value != _toastTimeoutValue)
                    {
                        SetProperty(ref _toastTimeoutValue, value);
                    }
                }
            }
        }

        public int GpsTimerValue
        {
            get { return _gpsTimerValue; }
            set
            {
                if (value > 0)
                {
                    if (value != _gpsTimerValue)
                    {
                        SetProperty(ref _gpsTimerValue, value);
                    }
                }
            }
        }

        /// <summary>
        /// A value of -1, which means no selection in a picker, is ignored. Any other index,
        /// including the current one, calls SetYourLanguage.
        /// </summary>
        public int SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                if (value > -1)
                {
                    SetProperty(ref _selectedLanguage, value);
                    SetYourLanguage(_selectedLanguage);
                }
            }
        }

        public int SelectedGPSAccuracy
        {
            get
            {
                return _selectedGPSAccuracy;
            }
            set
            {
                // Each non-negative index is saved immediately through SetGPSAccuracy, including
                // the value set during construction.
                if (value > -1)
                {
                    SetProperty(ref _selectedGPSAccuracy, value);
                    SetGPSAccuracy(value);
                }
            }
        }

        private void SetGPSAccuracy(int gpsAccuracy)
        {
            // Stores the accuracy value, not the index; e.g. index 2 saves 100.
            _applicationProperties.SaveProperty("GPSAccuracyRange", GPSAccuracyItems[gpsAccuracy], true);
        }

        public DelegateCommand<ItemTappedEventArgs> SyncDbCommand =>
            _syncDbCommand ?? (_syncDbCommand = new DelegateCommand<ItemTappedEventArgs>(StartSync));

        private void StartSync(ItemTappedEventArgs obj)
        {
            // The tapped item argument is not used; every tap starts the same background sync with
            // parameters built from the configuration.
            _syncService.StartBackgroundSync(BaseSyncService.GetSyncParams(_configurationManager), false);
        }

        public bool IsSyncButtonEnabled
        {
            get { return _isSyncButtonEnabled; }
            set { SetProperty(ref _isSyncButtonEnabled, value); }
        }

        /// <summary>
        /// The timer values are saved here, not in their setters, so edits are stored only when the
        /// user leaves the page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            SaveToastTimeoutValue(ToastTimeoutValue);
            SaveGpsCaptureTimer(GpsTimerValue);
            // Removes the handlers that RefreshUI attached, so a page that is no longer shown
            // stops updating its buttons.
            _applicationSyncStatus.TearDownEventHandlerForSync(OnSyncProgress, OnSyncFailed, OnSyncCompleted);
        }

        /// <summary>
        /// Failure and completion both restore the idle button state that SetInitialSyncButton sets
        /// when no sync is in progress.
        /// </summary>
        private void OnSyncFailed(object sender, Exception e)
        {
            IsSyncButtonEnabled = true;
            ResetDataSyncIsEnabled = true;
            SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
        }

        private void OnSyncCompleted(object sender, SyncParams e)
        {
            IsSyncButtonEnabled = true;
            ResetDataSyncIsEnabled = true;
            SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            RefreshUI(parameters);
        }

        private void RefreshUI(INavigationParameters parameters)
        {
            // Visibility changes only when the caller passes the parameter; otherwise the previous
            // value is kept.
            if (parameters.ContainsKey("SyncButtonVisibility"))
            {
                SyncButtonVisibility = (bool)parameters["SyncButtonVisibility"];
            }
            SetInitialSyncButton();
            SetToastTimeoutValue();
            SetGpsCaptureTimerValue();
            ThumbColor = _configurationManager?.Config?.ThemeColours?.Main;
            SliderBackgroundColor = _configurationManager?.Config?.ThemeColours?.Background;
            SinEntry = _credentials.Sin;
            // Attached on every navigation to the page; the matching removal in OnNavigatedFrom
            // keeps handlers from stacking up.
            _applicationSyncStatus.SetupEventHandlerForSync(OnSyncProgress, OnSyncFailed, OnSyncCompleted);
            // True only in multi-user mode on a device whose NFC scanner reports as available.
            IsMultiUserModeAndNFCSupported = (_configurationManager.AppUserMode == UserMode.Multi && _nfcScannerService.IsAvailable);
        }

        /// <summary>
        /// Progress events disable both buttons and grey out the sync button until a completion or
        /// failure event arrives.
        /// </summary>
        private void OnSyncProgress(object sender, string e)
        {
            IsSyncButtonEnabled = false;
            ResetDataSyncIsEnabled = false;
            SyncButtonBackgroundColor = "#D3D3D3";
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        public string SyncButtonBackgroundColor
        {
            get { return _syncButtonBackgroundColor; }
            set { SetProperty(ref _syncButtonBackgroundColor, value); }
        }

        /// <summary>
        /// Mirrors the sync event handlers: in progress gives the disabled grey state, and any
        /// other status gives the enabled state with the theme main colour.
        /// </summary>
        private void SetInitialSyncButton()
        {
            var syncState = _applicationSyncStatus.CurrentSyncStatus;
            if (syncState == SyncStatus.InProgress)
            {
                IsSyncButtonEnabled = false;
                ResetDataSyncIsEnabled = false;
                SyncButtonBackgroundColor = "#D3D3D3";
            }
            else
            {
                IsSyncButtonEnabled = true;
                ResetDataSyncIsEnabled = true;
                SyncButtonBackgroundColor = _configurationManager.Config.ThemeColours.Main;
            }
        }

        public bool SyncButtonVisibility
        {
            get { return _syncButtonVisibility; }
            set { SetProperty(ref _syncButtonVisibility, value); }
        }

        public string SinEntry
        {
            get { return _sinEntry; }
            set { SetProperty(ref _sinEntry, value); }
        }

        public bool IsMultiUserMode
        {
            get
            {
                return _configurationManager.AppUserMode == UserMode.Multi;
            }
        }

        public bool IsIdCardScan
        {
            get => _isIdCardScan;
            // Turning this on turns the other scan mode off first; turning it off leaves the other
            // mode unchanged, so both can be off but not both on.
            set
            {
                if (value)
                {
                    IsQRCodeScan = false;
                }

                SetProperty(ref _isIdCardScan, value);
                _applicationProperties.SaveProperty("IsIdCardScan", value, true);
            }
        }

        public bool IsQRCodeScan
        {
            get => _isQRCodeScan;
            // Same exclusivity rule as IsIdCardScan; the recursion stops because the other setter
            // is called with false and skips its branch.
            set
            {
                if (value)
                {
                    IsIdCardScan = false;
                }

                SetProperty(ref _isQRCodeScan, value);
                _applicationProperties.SaveProperty("IsQRCodeScan", value, true);
            }
        }

        public int SinMaxLength
        {
            get { return _configurationManager.Config.SinLength; }
        }

        public bool AllowService
        {
            get => _allowService;
            // The value is saved under the same key whose presence controls
            // ShowAllowServiceOption.
            set
            {
                SetProperty(ref _allowService, value);
                _applicationProperties.SaveProperty("AllowService", value, true);
            }
        }

        public bool ShowAllowServiceOption => _showAllowServiceOption;

        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        /// <summary>
        /// In multi-user mode, back acts as saving the SIN, which goes home only when the SIN is
        /// valid; in other modes it simply goes back.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            if (_configurationManager.AppUserMode != UserMode.Multi)
            {
                await _navigationService.GoBackAsync();
            }
            else
            {
                SaveCommand.Execute();
            }
        }

        public DelegateCommand ResetDataSyncCommand =>
            _resetDataSyncCommand ?? (_resetDataSyncCommand = new DelegateCommand(ResetDataSync, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        public bool ResetDataSyncIsEnabled
        {
            get => _resetDataSyncIsEnabled;
            set => SetProperty(ref _resetDataSyncIsEnabled, value);
        }

        /// <summary>
        /// Order matters: the database file is deleted and HasNeverBeenSynced is set before the
        /// background sync starts, so the sync runs as a first sync.
        /// </summary>
        private async void ResetDataSync()
        {
            AlreadyHandlingTap = true;
            _activityIndicatorService.ShowLoading(true, null);
            await _configurationManager.DeleteCurrentDatabaseFile();
            _applicationProperties.SaveProperty("HasNeverBeenSynced", true, true);
            // The sync is not awaited, so the loading indicator and busy flag are cleared while
            // the sync itself may still be running; the sync progress handler then disables the
            // buttons.
            _syncService.StartBackgroundSync(BaseSyncService.GetSyncParams(_configurationManager), false);
            _activityIndicatorService.ShowLoading(false, null);
            AlreadyHandlingTap = false;
        }

        public DelegateCommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new DelegateCommand(SaveSIN, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Validates the entry against the configured SIN length and duress code; a valid entry is
        /// stored, marked authenticated and followed by a full stack reset to the home page, and an
        /// invalid one shows the alert for code 610.
        /// </summary>
        private async void SaveSIN()
        {
            AlreadyHandlingTap = true;
            if (Extensions.IsValidSin(SinEntry, _configurationManager.Config.SinLength, _configurationManager.Config.DuressCode))
            {
                _credentials.Sin = SinEntry;
                _applicationProperties.SaveProperty("IsAuthenicated", true, true);
                await _navigationService.NavigateAsync("app:///RootPage/HomePage");
            }
            else
            {
                await _alertService.DisplayAlertForCode(610);
            }

            // Clearing the flag runs CanExecute again for both commands, so the save and reset
            // buttons become available after the alert is closed.
            AlreadyHandlingTap = false;
        }
    }
}
