// Stand-in for Acr.UserDialogs (UserDialogs.Instance).
using System.Drawing;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Holds the dialogs in use; a platform may set its own.
    /// </summary>
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        /// <summary>
        /// The toast defaults, reachable through the class as well (the same values as
        /// <see cref="Acr.UserDialogs.ToastConfig"/>).
        /// </summary>
        public static class ToastConfig
        {
            public static Color? DefaultBackgroundColor
            {
                get => Acr.UserDialogs.ToastConfig.DefaultBackgroundColor;
                set => Acr.UserDialogs.ToastConfig.DefaultBackgroundColor = value;
            }

            public static Color? DefaultMessageTextColor
            {
                get => Acr.UserDialogs.ToastConfig.DefaultMessageTextColor;
                set => Acr.UserDialogs.ToastConfig.DefaultMessageTextColor = value;
            }
        }
    }
}
