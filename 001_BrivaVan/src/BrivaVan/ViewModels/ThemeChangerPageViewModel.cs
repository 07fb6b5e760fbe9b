/*
 * Edits the app theme: the colours, logo URL, font and home-screen button layout. The constructor
 * copies the layout and font from the current config into enum fields exposed as ints. Each colour
 * and logo property falls back to the live config value until the user sets it.
 * UpdateThemeButtonCommand validates every value, writes them into the config, stores its JSON
 * through SetBrivaVanConfig, rebuilds the resource dictionary, navigates back and then saves the
 * application properties. SendEmailButtonCommand mails the serialized config without changing
 * anything.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;
using BrivaVan.Utilities;

namespace BrivaVan.ViewModels
{
    public class ThemeChangerPageViewModel : BindableBase
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IResourceDictionaryCreator _resourceDictionaryCreator;
        private readonly INavigationService _navigationService;
        private readonly IAlertService _alertService;
        private readonly IMessagingService _messagingService;
        private readonly IJsonManager _jsonManager;
        private readonly IApplicationProperties _applicationProperties;

        public ThemeChangerPageViewModel(IConfigurationManager configurationManager, IResourceDictionaryCreator resourceDictionaryCreator,
            INavigationService navigationService, IAlertService alertService, IMessagingService messagingService,
            IJsonManager jsonManager, IApplicationProperties applicationProperties)
        {
            _configurationManager = configurationManager;
            _resourceDictionaryCreator = resourceDictionaryCreator;
            _navigationService = navigationService;
            _alertService = alertService;
            _messagingService = messagingService;
            _jsonManager = jsonManager;
            _applicationProperties = applicationProperties;

            _selectedMenuStyle = _configurationManager.Config.HomeScreenButtonsLayout;
            // Enum.Parse throws if FontFamilyName is not the exact name of a ListedFont member, so
            // construction fails for an unknown font.
            _selectedFont = (ListedFont)Enum.Parse(typeof(ListedFont), _configurationManager.Config.FontFamilyName);
        }
        
        private HomeScreenButtonsLayout _selectedMenuStyle;
        /// <summary>
        /// Exposed as an int for binding. The setter converts with Enum.ToObject, which accepts an
        /// int outside the defined members without throwing.
        /// </summary>
        public int SelectedMenuStyle
        {
            get => (int)_selectedMenuStyle;
            set => SetProperty(ref _selectedMenuStyle, (HomeScreenButtonsLayout)Enum.ToObject(typeof(HomeScreenButtonsLayout), value)); 
        }
        
        private ListedFont _selectedFont;
        public int SelectedFont
        {
            get => (int)_selectedFont;
            set => SetProperty(ref _selectedFont, (ListedFont)Enum.ToObject(typeof(ListedFont), value));
        }
         
        private string _main;
        public string Main
        { 
            // Until edited, this reads the live config value, so the page shows the current theme.
            // Any set value overrides it, even an empty string, while setting null falls back to
            // the config again. The other colour and logo properties below follow the same
            // pattern.
            get => _main ?? _configurationManager.Config.ThemeColours.Main;
            set => SetProperty(ref _main, value);
        }
 
        private string _mainContrast;
        public string MainContrast
        {
            get => _mainContrast ?? _configurationManager.Config.ThemeColours.MainContrast;
            set => SetProperty(ref _mainContrast, value);
        }
 
        private string _background;
        public string Background
        {
            get => _background ?? _configurationManager.Config.ThemeColours.Background;
            set => SetProperty(ref _background, value);
        }

        private string _backgroundContrast;
        public string BackgroundContrast
        {
            get => _backgroundContrast ?? _configurationManager.Config.ThemeColours.BackgroundContrast;
            set => SetProperty(ref _backgroundContrast, value);
        }
        
        private string _inputText;
        public string InputText
        {
            get => _inputText ?? _configurationManager.Config.ThemeColours.InputText;
            set => SetProperty(ref _inputText, value);
        }
        
        private string _hintText;
        public string HintText
        {
            get => _hintText ?? _configurationManager.Config.ThemeColours.HintText;
            set => SetProperty(ref _hintText, value);
        }
        
        private string _inputError;
        public string InputError
        {
            get => _inputError ?? _configurationManager.Config.ThemeColours.InputError;
            set => SetProperty(ref _inputError, value);
        }
        
        private string _homeButtonsIcon;
        public string HomeButtonsIcon
        {
            get => _homeButtonsIcon ?? _configurationManager.Config.ThemeColours.HomeButtonsIcon;
            set => SetProperty(ref _homeButtonsIcon, value);
        }
        
        private string _homeButtonsBackground;
        public string HomeButtonsBackground
        {
            get => _homeButtonsBackground ?? _configurationManager.Config.ThemeColours.HomeButtonsBackground;
            set => SetProperty(ref _homeButtonsBackground, value);
        }
        
        private string _homeButtonsText;
        public string HomeButtonsText
        {
            get => _homeButtonsText ?? _configurationManager.Config.ThemeColours.HomeButtonsText;
            set => SetProperty(ref _homeButtonsText, value);
        }
        
        private string _logoUrl;
        public string LogoUrl
        {
            get => _logoUrl ?? _configurationManager.Config.LogoUrl;
            set => SetProperty(ref _logoUrl, value);
        }
        
        private DelegateCommand<ItemTappedEventArgs> _updateThemeButtonCommand;
        public DelegateCommand<ItemTappedEventArgs> UpdateThemeButtonCommand => _updateThemeButtonCommand ?? (_updateThemeButtonCommand = new DelegateCommand<ItemTappedEventArgs>(UpdateTheme));
        /// <summary>
        /// Validation has to pass before anything is written, so an invalid field leaves the config
        /// untouched. After that the order matters: the config is mutated, serialized and stored,
        /// SetResourceDictionary rebuilds resources from it, the page is popped, and the
        /// application properties are saved last.
        /// </summary>
        private async void UpdateTheme(ItemTappedEventArgs obj)
        {
            if (!ValidateValues())
                return;
            
            _configurationManager.Config.ThemeColours.Main = Main;
            _configurationManager.Config.ThemeColours.MainContrast = MainContrast;
            _configurationManager.Config.ThemeColours.Background = Background;
            _configurationManager.Config.ThemeColours.BackgroundContrast = BackgroundContrast;
            _configurationManager.Config.ThemeColours.InputText = InputText;
            _configurationManager.Config.ThemeColours.HintText = HintText;
            _configurationManager.Config.ThemeColours.InputError = InputError;
            _configurationManager.Config.ThemeColours.HomeButtonsIcon = HomeButtonsIcon;
            _configurationManager.Config.ThemeColours.HomeButtonsBackground = HomeButtonsBackground;
            _configurationManager.Config.ThemeColours.HomeButtonsText = HomeButtonsText;

            _configurationManager.Config.LogoUrl = LogoUrl;
            // Stores the member name, the same form the constructor parses back with Enum.Parse.
            // Enum.GetName returns null for an int with no matching member.
            _configurationManager.Config.FontFamilyName = Enum.GetName(typeof(ListedFont), SelectedFont);
            _configurationManager.Config.HomeScreenButtonsLayout = (HomeScreenButtonsLayout) SelectedMenuStyle;
            // Serializes the whole config, including every change made above, and hands the JSON
            // to SetBrivaVanConfig.
            _configurationManager.SetBrivaVanConfig(_jsonManager.SerializeToJson(_configurationManager.Config));

            _resourceDictionaryCreator.SetResourceDictionary();
            await _navigationService.GoBackAsync();
            _applicationProperties.SaveAllProperties();
        }

        /// <summary>
        /// Checks the fields in a fixed order and alerts only for the first invalid one. HintText
        /// alone uses IsValidHtmlColorCodeWithOpacity instead of IsValidHtmlColorCode, and LogoUrl
        /// must pass IsValidUrl.
        /// </summary>
        private bool ValidateValues()
        {
            if (!Main.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("Main Colour code is not valid");
                return false;
            }

            if (!MainContrast.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("MainContrast Colour code is not valid");
                return false;
            }

            if (!Background.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("Background Colour code is not valid");
                return false;
            }

            if (!BackgroundContrast.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("BackgroundContrast Colour code is not valid");
                return false;
            }

            if (!InputText.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("InputText Colour code is not valid");
                return false;
            }

            if (!HintText.IsValidHtmlColorCodeWithOpacity())
            {
                _alertService.DisplayAlertWithTitle("HintText Colour code is not valid");
                return false;
            }

            if (!InputError.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("InputError Colour code is not valid");
                return false;
            }

            if (!HomeButtonsIcon.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("HomeButtonsIcon Colour code is not valid");
                return false;
            }

            if (!HomeButtonsBackground.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("HomeButtonsBackground Colour code is not valid");
                return false;
            }

            if (!HomeButtonsText.IsValidHtmlColorCode())
            {
                _alertService.DisplayAlertWithTitle("HomeButtonsText Colour code is not valid");
                return false;
            }

            if (!LogoUrl.IsValidUrl())
            {
                _alertService.DisplayAlertWithTitle("Logo Url is not valid");
                return false;
            }

            return true;
        } 

        private DelegateCommand<ItemTappedEventArgs> _sendEmailButtonCommand;
        public DelegateCommand<ItemTappedEventArgs> SendEmailButtonCommand => _sendEmailButtonCommand ?? (_sendEmailButtonCommand = new DelegateCommand<ItemTappedEventArgs>(SendEmail));
        
        /// <summary>
        /// Reads Config rather than the page properties, so the email holds what UpdateTheme last
        /// applied, not unsaved edits on this page. The first argument is passed as null.
        /// </summary>
        private void SendEmail(ItemTappedEventArgs obj)
        { 
            _messagingService.SendEmail(null, "New Config json", _jsonManager.SerializeToJson(_configurationManager.Config));
        }
    }
}
