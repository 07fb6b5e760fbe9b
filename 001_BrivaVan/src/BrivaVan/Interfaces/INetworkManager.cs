/*
 * Network contract; showToast defaults to true for CanAccessWebservice but to false for
 * AttemptBackgroundSync, whose network check defaults on.
 */
namespace BrivaVan.Interfaces
{
    public interface INetworkManager
    {
        bool CanAccessWebservice(bool showToast = true);
        bool IsTokenExpired();
        void AttemptBackgroundSync(IConfigurationManager configurationManager, IApplicationProperties applicationProperties, bool showToast = false, bool checkForNetworkAccess = true);
    }
}
