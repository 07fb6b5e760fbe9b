// Stand-in for Rg.Plugins.Popup (PopupNavigation).
namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Holds the popup navigation in use; a platform may set its own.
    /// </summary>
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; set; } = new PopupNavigationImpl();
    }
}
