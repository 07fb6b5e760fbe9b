using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Views;
using System.Linq;
using Xamarin.Forms;
using System.Diagnostics;
using BrivaVan.Interfaces;

namespace BrivaVan.Wrapper
{
    /// <summary>
    /// Shows and removes popups through Rg.Plugins.Popup.
    /// </summary>
    public class PopupNavigationWrapper : IPopupNavigationWrapper
    {
        /// <summary>
        /// Negative so that adding it to now gives a point two seconds back; a push within two
        /// seconds of the last one is dropped.
        /// </summary>
        private const int _tappingTimeoutSeconds = -2;
        private readonly ILoggingService _loggingService;
        private readonly IDeviceInfo _deviceInfo;
        private readonly ITranslator _translator;
        private readonly IPopupRemovaliOS13Only _popupRemovalOnly;
        private DateTime _latestTap = DateTime.MinValue;

        public PopupNavigationWrapper(
            ILoggingService loggingService,
            IDeviceInfo deviceInfo,
            ITranslator translator)
        {
            this._loggingService = loggingService;
            this._deviceInfo = deviceInfo;
            this._translator = translator;
            // Resolved once here; it is used only on the iOS 13 and later path of removal.
            this._popupRemovalOnly = DependencyService.Get<IPopupRemovaliOS13Only>();
        }

        /// <summary>
        /// Popups the stack empty condition check. 
        /// </summary>
        /// <value><c>true</c> if popup stack is not empty; otherwise, <c>false</c>.</value>
        public bool HasPopupStack
        {
            get
            {
                // Check popup is exists on stack
                return PopupNavigation.Instance.PopupStack.Any();
            }
        }

        /// <summary>
        /// Pushes a popup for the given request type onto the popup stack.
        /// </summary>
        /// <param name="requestType">Request type.</param>
        /// <param name="callList">Call list.</param>
        /// <param name="isNFCPopup">Whether to show the NFC popup.</param>
        public async Task PushAsync(RequestType requestType, CallList callList = null, bool isNFCPopup = false)
        {
            // Multiple tapp prevention
            if (_latestTap > DateTime.UtcNow.AddSeconds(_tappingTimeoutSeconds))
            {
                // A rejected push leaves the last-tap time unchanged, so the two-second window
                // still runs from the earlier push.
                return;
            }

            // On iOS 13 and later the push is queued on the main thread and not awaited, without
            // the empty-stack check, so popups can stack and isNFCPopup is ignored.
            if (Device.RuntimePlatform == "iOS" && _deviceInfo.GetSystemVersion().IsIOS13Plus())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Create custom popup or loading screen
                    await PopupNavigation.Instance?.PushAsync(new SinPopup(requestType, callList));
                });
            }
            else if(!isNFCPopup)
            {
                // Only one busy popup at a time; a push while any popup shows does nothing.
                if (PopupNavigation.Instance.PopupStack.Count < 1)
                {
                    // Create custom popup or loading screen
                    await PopupNavigation.Instance.PushAsync(new SinPopup(requestType, callList));
                }
            }
            else
            {
                // The NFC popup title is the translation keyed by the request type name.
                if (PopupNavigation.Instance.PopupStack.Count < 1)
                {
                    // Create NFC popup
                    await PopupNavigation.Instance.PushAsync(new NFCPopup(_translator.GetValue(requestType.ToString())));
                }                              
            }

            // Intialize current date and time
            _latestTap = DateTime.UtcNow;
        }

        /// <summary>
        /// Removes the popup from stack asynchronous.
        /// </summary>
        public async Task RemovePopupFromStackAsync()
        {
            try
            {
                // Nothing to remove when the popup service is missing or the stack is empty.
                if (PopupNavigation.Instance != null && PopupNavigation.Instance.PopupStack.Any())
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        await PopupNavigation.Instance?.PopAllAsync();
                    }
                    else if (_deviceInfo.GetSystemVersion().IsIOS13Plus())
                    {
                        // On iOS 13 and later only the top popup is popped when the platform
                        // service reports one; otherwise the whole stack is cleared.
                        if (_popupRemovalOnly.HasPopup())
                        {
                            // Removing individual popup for iOS 13 only
                            await PopupNavigation.Instance?.PopAsync();
                        }
                        else
                        {
                            await PopupNavigation.Instance?.PopAllAsync();
                        }
                    }
                    else
                    {
                        await PopupNavigation.Instance?.PopAllAsync();
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                _loggingService.Trace($"Task cancelled{e.Message}");
            }
            catch (Exception e)
            {
                // Every failure is logged and swallowed, so callers never see an exception from
                // removal.
                _loggingService.Trace($"Remove popup from stack is failed on iOS{e.Message}");
            }
        }
        
    }
}
