using System;
using Prism.Commands;
using Prism.Mvvm;
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Popup that asks for the PIN (multi-user mode) or the SIN (other modes) of a punch and hands
    /// PIN, SIN and request type on through MessagingCenter. HomePageViewModel derives from it.
    /// </summary>
    public class SinPopupViewModel : BindableBase
    {
        private readonly ICredentials _credentials;
        private readonly ILoggingService _loggingService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IPopupNavigationWrapper _popupNavigationWrapper;
        private readonly IMessagingCenter _messagingCenter;
        /// <summary>
        /// Set by the SinPopup before ShowPinSinPopUpWindow runs; the call list may be null.
        /// </summary>
        public RequestType _requestType = RequestType.Unknown;
        public CallList _callList;
        private string _sin;
        private string _pin;
        /// <summary>
        /// Transparent until ShowPinSinPopUpWindow applies the theme.
        /// </summary>
        private string _pinTextColor = "#00FFFFFF";
        private string _pinPlaceHolderColor = "#00FFFFFF";
        private string _sinTextColor = "#00FFFFFF";
        private string _sinPlaceHolderColor = "#00FFFFFF";
        private bool _alreadyHandlingTap;
        private DelegateCommand _onCancelButtonTappedCommand;
        private DelegateCommand _onOkButtonTappedCommand;

        /// <summary>
        /// SIN and PIN start as the stored credentials, so the one the user does not type is
        /// already known.
        /// </summary>
        public SinPopupViewModel(ICredentials credentials, IApplicationProperties applicationProperties,
            ILoggingService loggingService, IConfigurationManager configurationManager,
            IPopupNavigationWrapper popupNavigationWrapper, IMessagingCenter messagingCenter)
        {
            _credentials = credentials;
            _loggingService = loggingService;
            _configurationManager = configurationManager;
            _popupNavigationWrapper = popupNavigationWrapper;
            _messagingCenter = messagingCenter;
            _sin = _credentials.Sin;
            _pin = _credentials.Pin;
        }

        public string Sin
        {
            get => _sin;
            set => SetProperty(ref _sin, value);
        }

        public string Pin
        {
            get => _pin;
            set => SetProperty(ref _pin, value);
        }

        public string PinTextColor
        {
            get => _pinTextColor;
            set => SetProperty(ref _pinTextColor, value);
        }

        public string PinPlaceHolderColor
        {
            get => _pinPlaceHolderColor;
            set => SetProperty(ref _pinPlaceHolderColor, value);
        }

        public string SinTextColor
        {
            get => _sinTextColor;
            set => SetProperty(ref _sinTextColor, value);
        }

        public string SinPlaceHolderColor
        {
            get => _sinPlaceHolderColor;
            set => SetProperty(ref _sinPlaceHolderColor, value);
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Empties the value the user types (the PIN in multi-user mode, else the SIN) and applies
        /// the theme's input colours.
        /// </summary>
        public void ShowPinSinPopUpWindow(RequestType requestType)
        {
            _requestType = requestType;
            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                Sin = _credentials.Sin;
                Pin = string.Empty;
            }
            else
            {
                Pin = _credentials.Pin;
                Sin = string.Empty;
            }

            PinTextColor = _configurationManager.Config.ThemeColours.InputText;
            SinTextColor = _configurationManager.Config.ThemeColours.InputText;
            PinPlaceHolderColor = _configurationManager.Config.ThemeColours.HintText;
            SinPlaceHolderColor = _configurationManager.Config.ThemeColours.HintText;
        }

        public DelegateCommand OnCancelButtonTappedCommand => _onCancelButtonTappedCommand ??
            (_onCancelButtonTappedCommand = new DelegateCommand(OnCancelButtonTapped, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap));

        public DelegateCommand OnOkButtonTappedCommand => _onOkButtonTappedCommand ??
            (_onOkButtonTappedCommand = new DelegateCommand(OnOkButtonTapped, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap));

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
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// The subscriber validates and punches, and closes the popup only when the punch
        /// succeeds.
        /// </summary>
        private void OnOkButtonTapped()
        {
            AlreadyHandlingTap = true;
            _loggingService.Trace($"Sin popup OK tapped for {_requestType}");
            _messagingCenter.Send<SinPopupViewModel, (string, string, RequestType)>(this, "ExecutePunchWorkflow", (Pin, Sin, _requestType));
            AlreadyHandlingTap = false;
        }
    }
}
