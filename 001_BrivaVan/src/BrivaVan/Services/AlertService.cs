/*
 * Central point for user-facing messages: confirm dialogs through Acr.UserDialogs, single-button
 * alerts through Prism's page dialog service, short toasts through a dependency-resolved
 * IToastGenerator, and timed notifications that choose between an INotificationGenerator and
 * Plugin.Toasts by OS version. Error handling flows from CheckAndDisplayAlertIfError into
 * DisplayAlertUsingErrorInfo, which first reports the details to App Center and then builds a
 * translated 'ErrorCode_<n>' message for DisplayAlertWithTitle. Shown texts are looked up through
 * ITranslator keys. One static CancellationTokenSource is shared by every instance, so opening a
 * new confirm dialog, or calling CancelToken, cancels the one still pending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Services;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using ILoggingService = BrivaVan.Interfaces.ILoggingService;

namespace BrivaVan.Services
{
    public class AlertService : IAlertService
    {
        readonly IPageDialogService _pageDialogService;
        readonly IConfigurationManager _configurationManager;
        readonly ITranslator _translator;
        readonly ILoggingService _loggingService;
        readonly IApplicationProperties _applicationProperties;
        readonly IDependencyServiceWrapper _dependencyService;
        readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        readonly IDeviceInfo _deviceInfo;

        /// <summary>
        /// Static, so it spans every AlertService instance; it always belongs to the most recent
        /// confirm dialog and is replaced, not reused, on each DisplayAlertAsync call.
        /// </summary>
        private static CancellationTokenSource _tokenSource;

        public AlertService(IPageDialogService pageDialogService, IConfigurationManager configurationManager, ITranslator translator,
            ILoggingService loggingService, IApplicationProperties applicationProperties,
            IDependencyServiceWrapper dependencyService, Acr.UserDialogs.IUserDialogs userDialogs, IDeviceInfo deviceInfo)
        {
            _pageDialogService = pageDialogService;
            _configurationManager = configurationManager;
            _translator = translator;
            _loggingService = loggingService;
            _applicationProperties = applicationProperties;
            _dependencyService = dependencyService;
            _userDialogs = userDialogs;
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Reads the 'ToastTimeoutValue' setting (default 15) and converts it to milliseconds, e.g.
        /// the default gives 15 * 1000 = 15000; the stored value is cast straight to int before
        /// multiplying.
        /// </summary>
        private int GetToastTimeoutValue()
        {
            return (int)_applicationProperties.GetValueForKeyWithDefault("ToastTimeoutValue", 15, true) * 1000;
        }

        public void DisplayInvalidScannedCode()
        {
            _loggingService.Trace("Toast : InvalidCode");
            // Fixed 6000 ms display time, independent of the ToastTimeoutValue setting.
            _dependencyService.Get<IToastGenerator>().ShowToast(_translator.GetValue("InvalidCode"), 6000);
        }

        public void DisplayInvalidTagType()
        {
            _loggingService.Trace("Toast : InvalidTagType");
            _dependencyService.Get<IToastGenerator>().ShowToast(_translator.GetValue("InvalidTagType"), 6000);
        }

        public async Task<bool> DisplayAlertAsync(string title, string message, string cancel, string accept = null)
        {
            try
            {
                _loggingService.Trace("Alert : " + message);

                // Any confirm still awaiting an answer is cancelled before the shared source is
                // replaced, so at most one ConfirmAsync started here is live at a time.
                CancelToken();
                _tokenSource = new CancellationTokenSource();

                // Resolves to the dialog's boolean answer; if the token is cancelled first, the
                // catch below makes the method return false instead.
                var result = await _userDialogs.ConfirmAsync(message, title, cancel, accept, _tokenSource.Token);
                return result;
            }
            catch (OperationCanceledException eTaskCanceled)
            {
                _loggingService.Trace("Task has been cancelled - DisplayAlertAsync: " + eTaskCanceled.Message);
                _loggingService.Debug("Task has been cancelled - DisplayAlertAsync: " + eTaskCanceled.Message);
            }

            return false;
        }

        /// <summary>
        /// Public so other code can withdraw a pending confirm dialog; it does nothing when no
        /// dialog has been opened yet or the current source is already cancelled.
        /// </summary>
        public void CancelToken()
        {
            if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
            {
                _tokenSource.Cancel();
            }
        }

        public void DisplayToast(string message, int duration = 6000)
        {
            _loggingService.Trace("Toast : " + message);
            _dependencyService.Get<IToastGenerator>().ShowToast(message, duration);
        }

        public async Task DisplayNotification(string message)
        {
            try
            {
                // iOS 13 and later use the INotificationGenerator with no title; otherwise
                // Plugin.Toasts is used with the translated 'Info' title. Both paths show for the
                // ToastTimeoutValue setting.
                if (_deviceInfo.GetSystemVersion().IsIOS13Plus())
                {
                    await Xamarin.Forms.DependencyService.Get<INotificationGenerator>().Notify(null, message, TimeSpan.FromMilliseconds(GetToastTimeoutValue()), _configurationManager);
                }
                else
                {
                    await Xamarin.Forms.DependencyService.Get<Plugin.Toasts.IToastNotificator>()
                    .Notify(Plugin.Toasts.ToastNotificationType.Info,
                    _translator.GetValue("Info"),
                    message,
                    TimeSpan.FromMilliseconds(GetToastTimeoutValue()), null, true);
                }
            }
            catch (OperationCanceledException eTaskCanceled)
            {
                // Only cancellation is caught here; any other exception from the notifier reaches
                // the caller.
                _loggingService.Warn("DisplayNotification=>: " + eTaskCanceled.Message);
                _loggingService.Debug("DisplayNotification=>: " + eTaskCanceled.StackTrace);
            }
        }

        public async Task<bool> DisplayCheckCallNotification(string message, TimeSpan duration)
        {
            try
            {
                var checkCallToast = Xamarin.Forms.DependencyService.Get<Plugin.Toasts.IToastNotificator>();
                // This will play the sound if the application is in background
                Xamarin.Forms.DependencyService.Get<INotificationPlayer>().PlayNotification();
                // On iOS 13+ the duration argument is ignored and the ToastTimeoutValue setting is
                // used; the generator's own boolean result is returned.
                if (_deviceInfo.GetSystemVersion().IsIOS13Plus())
                {
                    return await Xamarin.Forms.DependencyService.Get<INotificationGenerator>().Notify(_translator.GetValue("Important"), message, TimeSpan.FromMilliseconds(GetToastTimeoutValue()), _configurationManager, true);
                }
                // Elsewhere a positive duration wins, while zero or negative falls back to the
                // setting in seconds, e.g. 15000 ms / 1000 = 15 s. CheckCallNotification opens the
                // check-call popup when this returns true.
                return await checkCallToast.Notify(Plugin.Toasts.ToastNotificationType.Info,
                 _translator.GetValue("Important"),
                 message,
                 duration > TimeSpan.Zero ? duration : TimeSpan.FromSeconds(GetToastTimeoutValue() / 1000), null, true);
            }
            catch (OperationCanceledException eTaskCanceled)
            {
                _loggingService.Warn("DisplayCheckCallNotification=>: " + eTaskCanceled.Message);
                _loggingService.Debug("DisplayCheckCallNotification=>: " + eTaskCanceled.StackTrace);
            }

            // Reached only after a cancellation was caught.
            return false;

        }

        public async Task DisplayAlertForCode(int errorCode)
        {
            // Builds the translation key from the numeric code, e.g. 655 gives 'ErrorCode_655' and
            // a message of the form '<translated text> (655)', shown under the default 'Info'
            // title.
            var key = string.Format("{0}{1}", "ErrorCode_", errorCode);
            var message = string.Format("{0} ({1})", _translator.GetValue(key), errorCode);
            
            await DisplayAlertWithTitle(message);
        }

        public async Task DisplayAlertWithTitle(string message, string title = null)
        {
            // A null or empty title falls back to the translated 'Info' text; the dialog always
            // has a single translated 'Ok' button.
            if (string.IsNullOrEmpty(title))
            {
                title = _translator.GetValue("Info");
            }
            _loggingService.Trace("Alert : " + message);

            await _pageDialogService.DisplayAlertAsync(
                title,
                message,
                _translator.GetValue("Ok"));
        }

        public async Task DisplayAlertUsingErrorInfo(OperationDetail operationDetail)
        {
            // Reporting is awaited before any text is looked up, so the App Center record is made
            // before the user sees the alert.
            await SendErrorDetailsToAppCenter(operationDetail);
            string errorCode = string.Format("{0}{1}", "ErrorCode_", operationDetail.ErrorCode);
            string translatedMessage = string.Empty;
            translatedMessage = _translator.GetValue(errorCode);
            // No translation for this code: ErrorMsg is tried as a translation key and used if it
            // resolves to non-empty text, otherwise the generic 'UnexpectedError' text; either way
            // the code follows in parentheses.
            if (string.IsNullOrEmpty(translatedMessage))
            {
                translatedMessage = !string.IsNullOrEmpty(_translator.GetValue(operationDetail.ErrorMsg))
                                        ? $"{_translator.GetValue(operationDetail.ErrorMsg)}" + $" ({operationDetail.ErrorCode.ToString()})"
                                        : $"{_translator.GetValue("UnexpectedError")}" + $" ({operationDetail.ErrorCode.ToString()})";

                await DisplayAlertWithTitle(translatedMessage);
            }
            else
            {
                // A translation exists, so the standard 'text (code)' message is built from the
                // same key.
                await DisplayAlertForCode(operationDetail.ErrorCode);
            }
        }

        public async Task SendErrorDetailsToAppCenter(OperationDetail operationDetail)
        {
            string errorCode = string.Format("{0}{1}", "ErrorCode_", operationDetail.ErrorCode);
            // Only null is checked here, so an empty translation is kept as the UI message,
            // whereas DisplayAlertUsingErrorInfo treats empty as missing.
            string friendlyErrorText = _translator.GetValue(errorCode) != null ? _translator.GetValue(errorCode) : _translator.GetValue("UnexpectedError");
            string instanceId = _configurationManager.Config.InstanceId.ToString();

            // Nothing is recorded when App Center Analytics is disabled; the instance id and
            // friendly text above are computed either way.
            var isAppCenterEnabled = await Analytics.IsEnabledAsync();
            if (isAppCenterEnabled)
            {
                // The raw ErrorMsg is preferred over the friendly text for the 'Error' property
                // and the event name.
                var ErrorMessage = operationDetail.ErrorMsg != null ? operationDetail.ErrorMsg : friendlyErrorText;
                // Every property value is cut to 125 characters by TruncateAppCenterStrings; the
                // local time uses a fixed 'dd/MM/yyyy HH:mm:ss' pattern.
                var properties = new Dictionary<string, string> {
                                    {"Instance Id", TruncateAppCenterStrings(instanceId) },
                                    {"ErrorCode", TruncateAppCenterStrings(operationDetail.ErrorCode.ToString()) },
                                    {"UI Message", TruncateAppCenterStrings(friendlyErrorText) },
                                    {"RequestType", TruncateAppCenterStrings(operationDetail.RequestType.ToString()) },
                                    {"ErrorSource", TruncateAppCenterStrings(operationDetail.ErrorRaisedBy().ToString())},
                                    {"Local DateTime", TruncateAppCenterStrings(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"))},
                                    {"Error", TruncateAppCenterStrings(ErrorMessage) },
                                    {"Extra Info", TruncateAppCenterStrings(operationDetail.ExtraInfo) }
                                };

                // An attached exception is reported as a handled error through Crashes with the
                // same properties; otherwise a custom Analytics event is named after the message,
                // cut to 256 characters.
                if (operationDetail.Exception != null)
                {
                    Crashes.TrackError(operationDetail.Exception, properties);
                }
                else
                {
                    Analytics.TrackEvent(TruncateAppCenterStrings(ErrorMessage, true), properties);
                }
            }
        }

        /// <summary>
        /// Null becomes an empty string; values longer than the limit (256 for titles, 125
        /// otherwise) keep only their leading characters, e.g. a 300-character property value
        /// returns its first 125.
        /// </summary>
        public string TruncateAppCenterStrings(string value, bool isTitle = false)
        {
            if (value is null)
            {
                value = string.Empty;
            }
            var lengthofStrint = isTitle ? 256 : 125;
            
            return value?.Length <= lengthofStrint ? value : value?.Substring(0, lengthofStrint);
        }

        public async Task<bool> CheckAndDisplayAlertIfError(OperationDetail operationDetail, bool showAlertForSuccess = true, bool overtSoS = false, bool isCheckCall = false, CallType callType = CallType.Unknown)
        {
            // The returned value is just IsError, so callers learn whether an error occurred
            // regardless of which message was shown.
            var isError = operationDetail.IsError;
            _loggingService.Trace($"CheckAndDisplayAlertIfError()=>showAlertForSuccess={(showAlertForSuccess ? 1 : 0)}, overSos ={(overtSoS ? 1 : 0)}");
            if (isError)
            {
                var errorSource = operationDetail.ErrorRaisedBy();

                // Errors from these five sources always go through the translated path that also
                // reports to App Center.
                if ((errorSource == ErrorSource.WebClient) || (errorSource == ErrorSource.WebServer)
                || (errorSource == ErrorSource.App) || (errorSource == ErrorSource.AppClient)
                || (errorSource == ErrorSource.WindowsService))
                {
                    await DisplayAlertUsingErrorInfo(operationDetail);
                }
                else
                {
                    // Any other source takes that path only when it carries a message; without
                    // one, the generic code 655 alert is shown and nothing is reported.
                    if (!string.IsNullOrEmpty(operationDetail?.ErrorMsg))
                    {
                        await DisplayAlertUsingErrorInfo(operationDetail);
                    }
                    else
                    {
                        await DisplayAlertForCode(655);
                    }
                }
            }
            else if (showAlertForSuccess)
            {
                // Success messages appear only when showAlertForSuccess is true; an overt SOS
                // request gets the fixed code 685 alert instead of a notification.
                if (operationDetail.RequestType == RequestType.Sos && overtSoS)
                {
                    await DisplayAlertForCode(685);
                }
                else
                {
                    // Success text comes from the current language's 'errorCodes' JSON table keyed
                    // by the numeric ErrorCode; the code must be present, since the dictionary
                    // indexer throws KeyNotFoundException otherwise.
                    var errorCodes = JsonConvert.DeserializeObject<Dictionary<int, string>>(_configurationManager.CurrentLanguage.AppText["errorCodes"].ToString());
                    var msg = errorCodes[operationDetail.ErrorCode];

                    if (string.IsNullOrEmpty(operationDetail.ErrorMsg))
                    {
                        // A known call type is prefixed as its translated name plus a space, e.g.
                        // CheckCall gives '<translated CheckCall> <table text>'.
                        if (callType != CallType.Unknown)
                        {
                            msg = _translator.GetValue(callType.ToString()) + " " + msg;
                        }
                        await DisplayNotification(msg);
                    }
                    else
                    {
                        // A success that carries ErrorMsg shows that key's translation as a toast
                        // with the default 6000 ms, and the table text is not used.
                        DisplayToast(_translator.GetValue(operationDetail.ErrorMsg));
                    }
                }
            }

            return isError;
        }
    }
}
