/*
 * Bundles DeviceData with a database id and a PIN.
 */
namespace BrivaVan.Models.WebService
{
    public class RegisterDeviceRequestData
    {
        public DeviceData DeviceData;
        public string DatabaseId;
        public string Pin;
    }
}
