/*
 * Declares string getters for device model, manufacturer, OS name and version, and system version.
 */
namespace BrivaVan.Interfaces
{
    public interface IDeviceInfo
    {
        string GetModel();
        string GetManufacturer();
        string GetOsVersion();
        string GetOsName();
        string GetSystemVersion();
    }
}
