/*
 * Backs a maintenance menu page whose list taps open the site tree, employee and settings pages;
 * it also offers About and a logout. Each navigation handler sets AlreadyHandlingTap before
 * navigating and clears it afterwards, and the commands read it in CanExecute, so the others are
 * disabled while one runs. The constructor builds a toolbar list of Settings and About items that
 * reuse those same commands. A separate command focuses an iOS picker that is assigned from
 * outside. Logout asks for confirmation, clears the stored username and password, flags the user
 * as logged out and resets navigation to the registration page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.CustomControls;
using BrivaVan.Data;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class MaintanenceSelectionPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly IApplicationProperties _applicationProperties;
        private readonly INetworkManager _networkManager;
        private readonly IConfigurationManager _configurationManager;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly ILoggingService _loggingService;
        private readonly ISyncService _syncService;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly ICredentials _credentials;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IXamarinFormsDeviceWrapper _device;

        /// <summary>
        /// The null-conditional chain returns null when the configuration, its theme colours or
        /// MainContrast is missing.
        /// </summary>
        public string MainContrastColor
        {
            get
            {
                return _configurationManager?.Config?.ThemeColours?.MainContrast;
            }
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToSettingsCommand;
        public DelegateCommand<ItemTappedEventArgs> NavigateToSettingsCommand
        {
            get { return _navigateToSettingsCommand ?? (_navigateToSettingsCommand = new DelegateCommand<ItemTappedEventArgs>(NavigateToSettingsPage, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// Opens settings with SyncButtonVisibility set to true; the tapped-item argument is not
        /// used.
        /// </summary>
        private async void NavigateToSettingsPage(ItemTappedEventArgs obj)
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace("Navigating to Settings Page");
            var navigationParameters = new NavigationParameters { { "SyncButtonVisibility", true } };
            await _navigationService.NavigateAsync("SettingsPageLocationManager", navigationParameters);
            AlreadyHandlingTap = false;
        }

        #region Overrides

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // nothing to do
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // nothing to do
        }
        #endregion
        /// <summary>
        /// SetupToolBarPicker runs last, after _translator is assigned, because the toolbar labels
        /// are translated there.
        /// </summary>
        public MaintanenceSelectionPageViewModel(INavigationService navigationService, ISyncService syncService,
            IActivityIndicatorService activityIndicatorService, IAppConfigWorkflow appConfigWorkflow, ILoggingService loggingService, ITranslator translator,
            IApplicationProperties applicationProperties, IFeatureBaseWorkflow featureBaseWorkflow, IAlertService alertService, 
            INetworkManager networkManager, ICredentials credentials,
            IOperatingSystemMethods operatingSystemMethods, IConfigurationManager configurationManager, IXamarinFormsDeviceWrapper device)
        {
            _navigationService = navigationService;
            _syncService = syncService;
            _configurationManager = configurationManager;
            _activityIndicatorService = activityIndicatorService;
            _appConfigWorkflow = appConfigWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _applicationProperties = applicationProperties;
            _alertService = alertService;
            _networkManager = networkManager;
            _credentials = credentials;
            _operatingSystemMethods = operatingSystemMethods;
            _device = device;
            SetupToolBarPicker();
        }

        private bool _alreadyHandlingTap;

        /// <summary>
        /// Each command's CanExecute returns the negation of this flag. All commands except
        /// DisplayToolBarPickerCommand observe it, so setting it raises CanExecuteChanged on them.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        #region ToolBarPicker

        private List<ToolbarItem> _toolBarItems;
        public List<ToolbarItem> ToolBarItems
        {
            get => _toolBarItems;
            set => SetProperty(ref _toolBarItems, value);
        }

        /// <summary>
        /// Builds Settings (priority 1) and About (priority 2) items that reuse
        /// NavigateToSettingsCommand and NavigateToAboutPageCommand, so toolbar taps share the busy
        /// guard. Reading those properties here also creates both commands.
        /// </summary>
        private void SetupToolBarPicker()
        {
            var settingsToolBarItem = new ToolbarItem
            {
                Command = NavigateToSettingsCommand,
                Text = Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-cog2")) + " " + _translator.GetValue("Settings"),
                Priority = 1
            };
            var aboutToolBarItem = new ToolbarItem
            {
                Command = NavigateToAboutPageCommand,
                Text = Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " " + _translator.GetValue("About"),
                Priority = 2
            };
            var toolBarItemsList = new List<ToolbarItem> { settingsToolBarItem, aboutToolBarItem };

            ToolBarItems = new List<ToolbarItem>(toolBarItemsList);
        }

        /// <summary>
        /// Set from outside. DisplayToolBarPickeriOS calls Focus on it, so it must be assigned
        /// before that command runs.
        /// </summary>
        public ToolbarPickeriOS pickeriOS { get; set; }
        #endregion

        #region Visibilitys

        /// <summary>
        /// True only on iOS. SettingsIsVisible and AboutIsVisible return the opposite, so the
        /// inline entries appear on every other platform.
        /// </summary>
        public bool MoreButtonVisible
        {
            get
            {
                if (Device.RuntimePlatform != "iOS")
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Uses the same glyphs and translations as the toolbar items, separated by " ... " instead
        /// of a single space.
        /// </summary>
        public string AboutText => Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-info2")) + " ... " + _translator.GetValue("About");

        public string SettingsText => Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-cog2")) + " ... " + _translator.GetValue("Settings");

        public bool SettingsIsVisible
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool AboutIsVisible
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion

        #region Logout

        /// <summary>
        /// Starts true and has no setter, so nothing in this class hides the logout button.
        /// </summary>
        private bool _logOutButtonVisibilty = true;
        public bool LogOutButtonVisibilty
        {
            get
            {
                return _logOutButtonVisibilty;
            }
        }
        #endregion

        public DelegateCommand NavigateToAboutPageCommand
        {
            get { return _navigateToAboutPageCommand ?? (_navigateToAboutPageCommand = new DelegateCommand(NavigateToAboutPage, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// The flag stays set until navigation to AboutPage completes, keeping the other commands
        /// disabled meanwhile.
        /// </summary>
        private async void NavigateToAboutPage()
        {
            AlreadyHandlingTap = true;
            await _navigationService.NavigateAsync("AboutPage");
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// Unlike the other commands it does not call ObservesProperty. Its CanExecute still reads
        /// the flag, but CanExecuteChanged is not raised when the flag changes.
        /// </summary>
        public DelegateCommand DisplayToolBarPickerCommand
        {
            get
            {
                return _displayToolBarPickerCommand ?? (_displayToolBarPickerCommand = new DelegateCommand(DisplayToolBarPickeriOS, () => !AlreadyHandlingTap));
            }
        }

        private DelegateCommand _displayToolBarPickerCommand;
        private DelegateCommand _navigateToAboutPageCommand;
        /// <summary>
        /// The Focus call is queued on the main thread through the static Device class. The flag is
        /// cleared right after queueing, not after the picker has taken focus.
        /// </summary>
        private void DisplayToolBarPickeriOS()
        {
            AlreadyHandlingTap = true;
            Device.BeginInvokeOnMainThread(() =>
            {

                pickeriOS.Focus();
            });
            AlreadyHandlingTap = false;
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToSiteTreePageCommand
        {
            get
            {
                return _navigateToSiteTreePageCommand ?? (_navigateToSiteTreePageCommand =
                           new DelegateCommand<ItemTappedEventArgs>(NavigateToSiteTreePage, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        /// <summary>
        /// Passes RefreshPage as true. The finally block re-enables the commands even if navigation
        /// throws.
        /// </summary>
        private async void NavigateToSiteTreePage(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                var navigationParameters = new NavigationParameters { { "RefreshPage", true } };

                await _navigationService.NavigateAsync("SiteTreePage", navigationParameters);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        public DelegateCommand<ItemTappedEventArgs> NavigateToEmployeePageCommand
        {
            get
            {
                return _navigateToEmployeePageCommand ?? (_navigateToEmployeePageCommand =
                           new DelegateCommand<ItemTappedEventArgs>(NavigateToEmployeePage, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));
            }
        }

        /// <summary>
        /// Follows the same pattern for the employee page, also passing RefreshPage as true.
        /// </summary>
        private async void NavigateToEmployeePage(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                var navigationParameters = new NavigationParameters { { "RefreshPage", true } };

                await _navigationService.NavigateAsync("EmployeePage", navigationParameters);
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        public DelegateCommand<ItemTappedEventArgs> LogoutCommand
        {
            get { return _logoutCommand ?? (_logoutCommand = new DelegateCommand<ItemTappedEventArgs>(Logout, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap)); }
        }

        /// <summary>
        /// Nothing is cleared if the user declines. On confirmation the username and password are
        /// emptied and UserIsLoggedOut is saved as true before navigating, and the absolute URI
        /// replaces the stack with RootPage and RegistrationPageLocationManager. The finally block
        /// clears the busy flag in every case.
        /// </summary>
        private async void Logout(ItemTappedEventArgs obj)
        {
            try
            {
                AlreadyHandlingTap = true;
                if (await ShowLogoutConfirmation())
                {
                    _credentials.Password = string.Empty;
                    _credentials.Username = string.Empty;
                    _applicationProperties.SaveProperty(key: "UserIsLoggedOut", value: true);
                    await _navigationService.NavigateAsync(new Uri("app:///RootPage/RegistrationPageLocationManager", UriKind.Absolute));
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Both the title and the message are translated, and the message is the translated Logout
        /// text followed by a question mark. Logout goes ahead only when this returns true.
        /// </summary>
        private async Task<bool> ShowLogoutConfirmation()
        {
            return await _alertService.DisplayAlertAsync(_translator.GetValue("ConfirmationRequired"),
                _translator.GetValue("Logout") + "?", _translator.GetValue("Yes"), _translator.GetValue("No"));
        }

        private DelegateCommand<ItemTappedEventArgs> _navigateToSiteTreePageCommand;
        private DelegateCommand<ItemTappedEventArgs> _navigateToEmployeePageCommand;
        private DelegateCommand<ItemTappedEventArgs> _logoutCommand;
    }
}
