/*
 * Lets the user pick the app language from the languages listed in configuration and applies the
 * choice. The picker index is seeded from the configured default language code and maps into
 * LanguagesList, which is built in the same configuration order. Setting SelectedLanguage stores
 * the new code, switches the resource dictionary and culture, and saves the application
 * properties. When the code actually changed, it also reloads the app at the maintenance selection
 * page so every page shows the new language. The back action just navigates back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Multilingual;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Mvvm;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Resources;
using BrivaVan.Settings;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// View model for Settings page - displays application setting for the User
    /// </summary>
    public class SettingsPageLocationManagerViewModel : BindableBase, INavigationAware
    {
        #region Private Fields

        private readonly INavigationService _navigationService = null;
        private readonly IDataService _dataService = null;
        private readonly IAlertService _alertService = null;
        private readonly ITranslator _translator = null;
        private readonly IApplicationProperties _applicationProperties = null;
        private readonly INetworkManager _networkManager = null;
        private readonly IConfigurationManager _configurationManager = null;
        private readonly IActivityIndicatorService _activityIndicatorService = null;
        private readonly ILoggingService _loggingService = null;
        private readonly ISyncService _syncService = null;
        private readonly IAppConfigWorkflow _appConfigWorkflow = null;
        private readonly ICredentials _credentials = null;
        private readonly IOperatingSystemMethods _operatingSystemMethods = null;

        private readonly IResourceDictionaryCreator _resourceDictionaryCreator;

        /// <summary>
        /// Holds the selected language selected in picker list
        /// </summary>
        private int _selectedLanguage;

        /// <summary>
        /// To know submit botton is in process
        /// </summary>
        private bool _alreadyHandlingTap = false;

        #endregion Private Fields

        #region Constructors

        public SettingsPageLocationManagerViewModel(
                INavigationService navigationService,
                ISyncService syncService,
                IActivityIndicatorService activityIndicatorService,
                IAppConfigWorkflow appConfigWorkflow,
                ILoggingService loggingService,
                ITranslator translator,
                IApplicationProperties applicationProperties,
                IAlertService alertService,
                INetworkManager networkManager,
                ICredentials credentials,
                IOperatingSystemMethods operatingSystemMethods,
                IConfigurationManager configurationManager,
                IResourceDictionaryCreator resourceDictionaryCreator)
        {
            _navigationService = navigationService;
            _syncService = syncService;
            _configurationManager = configurationManager;
            // IDataService comes from the Xamarin.Forms DependencyService rather than from the
            // constructor parameters.
            _dataService = DependencyService.Get<IDataService>();
            _activityIndicatorService = activityIndicatorService;
            _appConfigWorkflow = appConfigWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _applicationProperties = applicationProperties;
            _alertService = alertService;
            _networkManager = networkManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _resourceDictionaryCreator = resourceDictionaryCreator;

            // Assigned to the field directly, so the setter's language switch does not run during
            // construction.
            _selectedLanguage = GetLanguageIndex();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets/Sets Selected Language
        /// </summary>
        public int SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                // Negative indexes such as -1 are ignored. SetYourLanguage runs after every
                // accepted set, even when SetProperty finds the value unchanged; it then reapplies
                // the same language without reloading the app.
                if (value > -1)
                {
                    SetProperty(ref _selectedLanguage, value);
                    SetYourLanguage(_selectedLanguage);
                }
            }
        }

        /// <summary>
        /// Sets App language to currently selected language
        /// </summary>
        /// <param name="index">index of current selected language from user</param>
        private async void SetYourLanguage(int index)
        {
            // LanguagesList is rebuilt from configuration on each access, in the same order
            // GetLanguageIndex uses, so the index picks the same language. An empty code leaves
            // everything unchanged.
            var code = LanguagesList[index].Code;
            if (!string.IsNullOrEmpty(code))
            {
                // The previous code is kept so the end of the method can decide whether the app
                // needs reloading.
                string currentLanguageCode = _configurationManager.DefaultLanguageCode;

                //Set language in configuration
                _configurationManager.DefaultLanguageCode = code;

                //Set Language File Path
                _resourceDictionaryCreator.SetLanguage();

                // new CultureInfo throws CultureNotFoundException for an unrecognised code. The
                // culture is applied both to the multilingual plugin and to AppResources so
                // localized strings follow it.
                CultureInfo ci = new CultureInfo(code);
                CrossMultilingual.Current.CurrentCultureInfo = ci;
                AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
                // Properties are saved whether or not the language changed.
                _applicationProperties.SaveAllProperties();

                // Log
                _loggingService.Trace("Language selected : " + CrossMultilingual.Current.CurrentCultureInfo.EnglishName);

                //refresh the page only if there is a change in the language
                if (!currentLanguageCode.Equals(_configurationManager.DefaultLanguageCode))
                {
                    try
                    {
                        //Set up the resource dictionary here. We can then navigate and the correct
                        //t expressions will be displayed
                        _resourceDictionaryCreator.SetResourceDictionary();

                        //Create a list of navigation parameters to carry around

                        var parameters = new NavigationParameters();
                        parameters.Add("RefreshPage", true);
                        parameters.Add("WaitForPageReloadSettingsFont", true);

                        // Task.Run only queues the navigation onto the main thread, so this await
                        // finishes once the work is queued, not when navigation ends. Errors
                        // raised inside NavigateAsync are therefore outside this try block.
                        await Task.Run(() =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _navigationService.NavigateAsync(new Uri("app:///RootPage/MaintanenceSelectionPage", UriKind.Absolute), parameters);
                            });
                        });
                    }
                    catch (Exception ex)
                    {
                        _loggingService.Warn("exception when navigating to home : " + ex.Message);
                        _loggingService.Debug("exception when navigating to home : " + ex.StackTrace);
                    }
                }
            }
        }

        private int GetLanguageIndex()
        {
            // Returns the position of DefaultLanguageCode among the configured language codes, or
            // 0 (the first language) when it is not listed. Example: with codes [en, fr, de], a
            // default of fr gives 1 and a default of es gives 0.
            var fullLanguagesList = (from language in _configurationManager.Config.Languages
                                     select language.LanguageCode).ToList();

            var index = fullLanguagesList.IndexOf(_configurationManager.DefaultLanguageCode);
            if (index >= 0)
            {
                return index;
            }

            return 0;
        }

        /// <summary>
        /// Gets list of language as LanguageInfoModels
        /// </summary>
        public List<LanguageInfo> LanguagesList => (from language in _configurationManager.Config.Languages
                                                    let displayedName = new CultureInfo(language.LanguageCode).DisplayName
                                                    select new LanguageInfo(displayedName, language.LanguageCode)).ToList();


        #endregion Properties

        #region INavigationAware

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            RefreshUI(parameters);
        }

        private void RefreshUI(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        #endregion INavigationAware

        #region Functions
        /// <summary>
        /// Gets/Sets Handling tap button
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); }
        }

        #endregion Functions
        /// <summary>
        /// Called from MaintenanceSelection page when the hardware back button is pressed.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            // Pops the current page from the Prism navigation stack.
            await _navigationService.GoBackAsync();
        }
    }
}
