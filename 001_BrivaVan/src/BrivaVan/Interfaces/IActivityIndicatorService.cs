/*
 * Declares one call to toggle a loading indicator with an optional message.
 */
namespace BrivaVan.Interfaces
{
    public interface IActivityIndicatorService
    {
        void ShowLoading(bool isRunning = true, string message = null);
    }
}
