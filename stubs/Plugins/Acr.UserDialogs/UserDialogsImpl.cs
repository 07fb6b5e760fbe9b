// Stand-in for Acr.UserDialogs (the default dialogs, over the Xamarin.Forms page alerts).
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Confirmations go to the main page's alert (whatever platform shows Xamarin.Forms alerts
    /// answers them); the loading indicator is only recorded.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        /// <summary>
        /// The loading indicator shown now, or null.
        /// </summary>
        public ProgressDialog CurrentLoading { get; private set; }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var page = Application.Current?.MainPage
                ?? throw new InvalidOperationException("There is no page to show the confirmation on.");
            var token = cancelToken ?? CancellationToken.None;
            token.ThrowIfCancellationRequested();
            var answer = page.DisplayAlert(title, message, okText ?? "OK", cancelText ?? "Cancel");
            var cancelled = new TaskCompletionSource<bool>();
            using (token.Register(() => cancelled.TrySetCanceled(token)))
            {
                return await await Task.WhenAny(answer, cancelled.Task).ConfigureAwait(false);
            }
        }

        public IProgressDialog Loading(string title = null)
        {
            var dialog = new ProgressDialog(title, this);
            CurrentLoading = dialog;
            return dialog;
        }

        internal void Hidden(ProgressDialog dialog)
        {
            if (CurrentLoading == dialog)
            {
                CurrentLoading = null;
            }
        }
    }
}
