/*
 * Declares starting and cancelling the check call notification timer.
 */
namespace BrivaVan.Interfaces
{
    public interface ICheckCallNotification
    {
        void SetupCheckcallNotificationTimer();
        void CancelCheckCallTimer();
    }
}
