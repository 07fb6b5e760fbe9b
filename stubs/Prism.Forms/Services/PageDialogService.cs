// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Services
{
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// Shows the dialogs over the application's main page.
    /// </summary>
    public class PageDialogService : IPageDialogService
    {
        /// <inheritdoc />
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, acceptButton, cancelButton);
        }

        /// <inheritdoc />
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancelButton);
        }

        /// <inheritdoc />
        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }
    }
}
