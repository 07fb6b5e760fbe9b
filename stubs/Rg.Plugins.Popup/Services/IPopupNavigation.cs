// Stand-in for Rg.Plugins.Popup (IPopupNavigation).
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Shows popups over the application's pages, the last pushed on top.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// The popups shown, bottom first; the last one is on top.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}
