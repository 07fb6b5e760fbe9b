using BrivaVan.Interfaces;
using BrivaVan.Utilities;

[assembly: Xamarin.Forms.Dependency(typeof(FirstTimeLaunchPermissionHelper))]
namespace BrivaVan.Utilities
{
    /// <summary>
    /// Notification permission on a device where, as on Android before 13, the app's notifications
    /// need no permission from the user: they are allowed from the first launch.
    /// </summary>
    public class FirstTimeLaunchPermissionHelper : IFirstTimeLaunchPermissionHelper
    {
        public bool IsNotificationUp()
        {
            return true;
        }

        /// <summary>
        /// Nothing to ask: the permission is already granted.
        /// </summary>
        public void RequestNotificationPermission()
        {
        }
    }
}
