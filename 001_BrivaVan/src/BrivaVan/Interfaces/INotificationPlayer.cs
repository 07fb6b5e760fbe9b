/*
 * Contract that plays a notification and reports a bool result.
 */
namespace BrivaVan.Interfaces
{
    public interface INotificationPlayer
    {
        bool PlayNotification();
    }
}
