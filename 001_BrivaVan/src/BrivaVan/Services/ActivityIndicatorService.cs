/*
 * Shows or hides a loading dialog through IUserDialogs and writes a trace message for each change.
 */
using System.Diagnostics;
using Acr.UserDialogs;
using BrivaVan.Interfaces;

namespace BrivaVan.Services
{
    public class ActivityIndicatorService : IActivityIndicatorService
    {
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Static, so all instances share the most recent dialog. Showing twice replaces the
        /// reference, and a hide acts only on the latest dialog. Hiding before any show only writes
        /// the trace.
        /// </summary>
        private static IProgressDialog _dialog;
        private readonly ILoggingService _loggingService;

        public ActivityIndicatorService(IUserDialogs userDialogs, ILoggingService loggingService)
        {
            _userDialogs = userDialogs;
            _loggingService = loggingService;
        }

        public void ShowLoading(bool isRunning, string message = null)
        {
            if (isRunning)
            {
                _dialog = _userDialogs.Loading(message);
                _loggingService.Trace("Activity indicator is running.");
            }
            else
            {
                _dialog?.Hide();
                _loggingService.Trace("Activity indicator is stopped.");
            }
        }
    }
}
