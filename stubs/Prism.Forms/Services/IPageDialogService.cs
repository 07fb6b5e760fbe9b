// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Shows the platform's alert and action sheet dialogs.
    /// </summary>
    public interface IPageDialogService
    {
        /// <summary>
        /// Shows an alert with two buttons.
        /// </summary>
        /// <returns>True when the accept button was pressed.</returns>
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        /// <summary>
        /// Shows an alert with one button.
        /// </summary>
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        /// <summary>
        /// Shows an action sheet.
        /// </summary>
        /// <returns>The text of the button pressed.</returns>
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }
}
