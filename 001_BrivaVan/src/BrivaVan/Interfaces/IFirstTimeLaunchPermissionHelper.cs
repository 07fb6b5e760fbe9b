/*
 * Declares a notification state check and a notification permission request.
 */
namespace BrivaVan.Interfaces
{
    public interface IFirstTimeLaunchPermissionHelper
    {
        bool IsNotificationUp();
        void RequestNotificationPermission();
    }
}
