/*
 * Four public strings describing a device: OS name, OS version, manufacturer and model.
 */
namespace BrivaVan.Models.WebService
{
    public class DeviceData
    {
        public string OsName;
        public string OsVersion;
        public string Manufacturer;
        public string Model;

    }
}
