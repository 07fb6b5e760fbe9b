// Stand-in for Rg.Plugins.Popup (PopupPage).
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page through <see cref="Services.PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}
