// Stand-in for Acr.UserDialogs (IUserDialogs).
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Platform dialogs: confirmations and the loading indicator.
    /// </summary>
    public interface IUserDialogs
    {
        /// <summary>
        /// Asks a yes/no question; true for the ok button. A cancelled token ends the wait with
        /// OperationCanceledException.
        /// </summary>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        /// <summary>
        /// Shows the loading indicator until the returned dialog is hidden or disposed.
        /// </summary>
        IProgressDialog Loading(string title = null);
    }
}
