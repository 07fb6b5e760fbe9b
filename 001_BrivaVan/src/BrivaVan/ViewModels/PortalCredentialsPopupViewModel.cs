/*
 * Backs a popup that asks for a portal username and password. Every colour property starts with
 * the same placeholder value until ShowUsernamePasswordPopUpWindow replaces the text and
 * placeholder colours with theme colours from the configuration manager. OK sends the entered pair
 * as an "ExecutePortalCredentialsWorkflow" message through MessagingCenter and closes the popup,
 * while Cancel only closes it. Both commands are disabled while a tap is being handled, and OK
 * also ignores any tap that comes within two seconds of an accepted one.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Mvvm;
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    public class PortalCredentialsPopupViewModel : BindableBase
    {
        private readonly IApplicationProperties _applicationProperties;
        private readonly IConfigurationManager _configurationManager;
        private readonly ICredentials _credentials;
        private readonly ILoggingService _loggingService;
        private readonly IPopupNavigationWrapper _popupNavigationWrapper;
        private readonly IMessagingCenter _messagingCenter;
        public RequestType _requestType;
        public CallList _callList;
        /// <summary>
        /// All colour fields start with the same value. PreparePopUpToShowToUser replaces only some
        /// of them, so BackgroundColour and SOSColor keep this value unless they are set elsewhere.
        /// </summary>
        private string _textColour = "#00FFFFFF";
        private string _backgroundColour = "#00FFFFFF";
        private string _usernamePlaceHolderColor = "#00FFFFFF";
        private string _usernameTextColor = "#00FFFFFF";
        private string _sOSColor = "#00FFFFFF";
        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _passwordPlaceHolderColor = "#00FFFFFF";
        private string _mainContrast;
        private string _passwordTextColor;

        /// <summary>
        /// MinValue guarantees that the first OK tap passes the two-second check.
        /// </summary>
        private DateTime _lastTapped = DateTime.MinValue;
        private bool _alreadyHandlingTap;
        private DelegateCommand _onCancelButtonTappedCommand;
        private DelegateCommand _onOkButtonTappedCommand;
        /// <summary>
        /// Negative because it is added to the current time to get the cut-off: a tap is accepted
        /// only if the last accepted tap is older than now minus two seconds.
        /// </summary>
        private const int TAPPING_DELAY_SECONDS = -2;


        public PortalCredentialsPopupViewModel(ICredentials credentials,
            IApplicationProperties applicationProperties, ILoggingService loggingService,
            IConfigurationManager configurationManager,
            IPopupNavigationWrapper popupNavigationWrapper, IMessagingCenter messagingCenter)
        {
            _configurationManager = configurationManager;
            _credentials = credentials;
            _applicationProperties = applicationProperties;
            _loggingService = loggingService;
            _popupNavigationWrapper = popupNavigationWrapper;
            _messagingCenter = messagingCenter;
            _mainContrast = _configurationManager.Config.ThemeColours.MainContrast;
        }

        public string TextColour
        {
            get => _textColour;
            set => SetProperty(ref _textColour, value);
        }

        public string BackgroundColour
        {
            get => _backgroundColour;
            set => SetProperty(ref _backgroundColour, value);
        }

        public string UsernamePlaceHolderColor
        {
            get => _usernamePlaceHolderColor;
            set => SetProperty(ref _usernamePlaceHolderColor, value);
        }

        public string UsernameTextColor
        {
            get => _usernameTextColor;
            set => SetProperty(ref _usernameTextColor, value);
        }

        public string SOSColor
        {
            get => _sOSColor;
            set => SetProperty(ref _sOSColor, value);
        }

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string EntryBackgroundColor => _configurationManager.Config.ThemeColours.Main;

        public string PasswordPlaceHolderColor
        {
            get => _passwordPlaceHolderColor;
            set => SetProperty(ref _passwordPlaceHolderColor, value);
        }

        public string PasswordTextColor
        {
            get => _passwordTextColor;
            set => SetProperty(ref _passwordTextColor, value);
        }

        public string NFCIcon => "icon-nfc";
        
        /// <summary>
        /// SetProperty raises PropertyChanged, which the ObservesProperty calls in both commands
        /// use to re-evaluate CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Must be called before the popup is shown for the entries to get theme colours; until
        /// then they keep their initial values.
        /// </summary>
        public void ShowUsernamePasswordPopUpWindow()
        {
            PreparePopUpToShowToUser();
        }

        private void PreparePopUpToShowToUser()
        {
            TextColour = _configurationManager.Config.ThemeColours.Main;
            UsernameTextColor = _configurationManager.Config.ThemeColours.MainContrast;
            PasswordTextColor = _configurationManager.Config.ThemeColours.MainContrast;
            UsernamePlaceHolderColor = _configurationManager.Config.ThemeColours.MainContrast;
            PasswordPlaceHolderColor = _configurationManager.Config.ThemeColours.MainContrast;
        }

        /// <summary>
        /// CanExecute is false while AlreadyHandlingTap is true, so both buttons are disabled while
        /// either handler is running.
        /// </summary>
        public DelegateCommand OnCancelButtonTappedCommand => _onCancelButtonTappedCommand ??
                                                              (_onCancelButtonTappedCommand =
                                                                  new DelegateCommand(OnCancelButtonTapped,
                                                                          () => !AlreadyHandlingTap)
                                                                      .ObservesProperty(
                                                                          () => AlreadyHandlingTap));

        public DelegateCommand OnOkButtonTappedCommand => _onOkButtonTappedCommand ??
                                                          (_onOkButtonTappedCommand =
                                                              new DelegateCommand(OnOkButtonTapped,
                                                                      () => !AlreadyHandlingTap)
                                                                  .ObservesProperty(() => AlreadyHandlingTap));

        /// <summary>
        /// Only OperationCanceledException is logged here; the flag is reset in finally, so the
        /// buttons re-enable however the close ends.
        /// </summary>
        private async void OnCancelButtonTapped()
        {
            try
            {
                AlreadyHandlingTap = true;
                await _popupNavigationWrapper.RemovePopupFromStackAsync();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn($"OnCancelButtonTapped : {ex.Message}");
                _loggingService.Debug($"OnCancelButtonTapped : {ex.StackTrace}");
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// Example with taps at 0 s and 1 s: for the second tap the cut-off is -1 s, and the last
        /// tap at 0 s is not older than that, so it is dropped. A tap at 3 s has a cut-off of 1 s
        /// and is accepted.
        /// </summary>
        private async void OnOkButtonTapped()
        {
            AlreadyHandlingTap = true;
            if (_lastTapped < DateTime.UtcNow.AddSeconds(TAPPING_DELAY_SECONDS))
            {
                try
                {
                    // The timestamp is updated before sending, so a failed send or close still
                    // starts a new two-second window.
                    _lastTapped = DateTime.UtcNow;
                    _loggingService.Trace("last tapping +: " + _lastTapped);
                    // The message carries a (Username, Password) tuple with this view model as
                    // sender; any subscriber to that message name and sender type receives it.
                    MessagingCenter.Send(this, "ExecutePortalCredentialsWorkflow",
                        (Username, Password));
                    await _popupNavigationWrapper.RemovePopupFromStackAsync();
                }
                catch (Exception ex)
                {
                    _loggingService.Warn($"OnOkButtonTapped : {ex.Message}");
                    _loggingService.Debug($"OnOkButtonTapped : {ex.StackTrace}");
                }
            }

            // Reset outside the if, so a dropped tap also re-enables the buttons straight away.
            AlreadyHandlingTap = false;
        }
    }
}
