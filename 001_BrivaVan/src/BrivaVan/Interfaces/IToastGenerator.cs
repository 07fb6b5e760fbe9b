/*
 * Shows a toast message for an int duration.
 */
namespace BrivaVan.Interfaces
{
    public interface IToastGenerator
    {
        void ShowToast(string message, int duration);
    }
}
