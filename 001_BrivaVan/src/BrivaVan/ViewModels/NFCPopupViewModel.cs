/*
 * Backs the NFC wait popup. Its one command first sends a cancel message to subscribers and then
 * removes the popup from the popup stack, and AlreadyHandlingTap disables the command in the
 * meantime.
 */
using Prism.Commands;
using Prism.Mvvm;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Popup shown on Android while waiting for an NFC tag. Cancel closes it and tells the home
    /// page to stop listening for tags.
    /// </summary>
    public class NFCPopupViewModel : BindableBase
    {
        private readonly IPopupNavigationWrapper _popupNavigationWrapper;
        private readonly IMessagingCenter _messagingCenter;
        private bool _alreadyHandlingTap;
        private DelegateCommand _onCancelButtonTappedCommand;

        public NFCPopupViewModel(IPopupNavigationWrapper popupNavigationWrapper, IMessagingCenter messagingCenter)
        {
            _popupNavigationWrapper = popupNavigationWrapper;
            _messagingCenter = messagingCenter;
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Created on first read and re-evaluated whenever AlreadyHandlingTap changes, so repeated
        /// taps while the popup closes are ignored.
        /// </summary>
        public DelegateCommand OnCancelButtonTappedCommand => _onCancelButtonTappedCommand ??
            (_onCancelButtonTappedCommand = new DelegateCommand(OnCancelButtonTapped, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap));

        private async void OnCancelButtonTapped()
        {
            try
            {
                AlreadyHandlingTap = true;
                // Sent before the popup is removed, so listeners get the cancel even if the
                // removal fails.
                _messagingCenter.Send(this, "CancelNFCButton");
                await _popupNavigationWrapper.RemovePopupFromStackAsync();
            }
            finally
            {
                // Runs even when the removal throws, so the button can be used again.
                AlreadyHandlingTap = false;
            }
        }
    }
}
