// Stand-in for Acr.UserDialogs (ToastConfig defaults).
using System.Drawing;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Colours every toast uses unless it sets its own.
    /// </summary>
    public static class ToastConfig
    {
        public static Color? DefaultBackgroundColor { get; set; }

        public static Color? DefaultMessageTextColor { get; set; }
    }
}
