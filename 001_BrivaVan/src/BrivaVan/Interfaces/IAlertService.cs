/*
 * Declares user-facing messaging. It covers fixed alerts for bad scans and tag types, plain and
 * titled alerts, and alerts built from an error code or an OperationDetail. It also covers toasts,
 * notifications, a timed check call notification, token cancellation, and sending error details on
 * for reporting.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IAlertService
    {
        void DisplayInvalidScannedCode();
        void DisplayInvalidTagType();
        Task<bool> DisplayAlertAsync(string title, string message, string cancel, string accept = null);
        Task DisplayAlertForCode(int errorCode);
        void DisplayToast(string message, int duration = 6000);
        Task DisplayAlertWithTitle(string message, string title = null);
        Task DisplayAlertUsingErrorInfo(OperationDetail operationDetail);
        /// <summary>
        /// Given only an operationDetail, the defaults are showAlertForSuccess true, overtSoS and
        /// isCheckCall false, and callType Unknown.
        /// </summary>
        Task<bool> CheckAndDisplayAlertIfError(OperationDetail operationDetail, bool showAlertForSuccess = true, bool overtSoS = false, bool isCheckCall = false, CallType callType = CallType.Unknown);
        Task DisplayNotification(string message);
        Task<bool> DisplayCheckCallNotification(string message, System.TimeSpan duration);

        void CancelToken();

        Task SendErrorDetailsToAppCenter(OperationDetail operationDetail);
    }
}
