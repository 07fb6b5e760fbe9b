/*
 * Answers device-info queries from Android's Build values; GetOsVersion and GetSystemVersion both
 * give the API level, the first via ToString of the SdkInt enum and the second as the
 * Build.VERSION.Sdk string.
 */
using Android.OS;
using BrivaVan.Interfaces;

namespace Android.Shared.Sources.Utilities
{
    public class DeviceInfo : IDeviceInfo
    {
        public string GetModel()
        {
            return Build.Model;
        }

        public string GetManufacturer()
        {
            return Build.Manufacturer;
        }

        public string GetOsVersion()
        {
            return Build.VERSION.SdkInt.ToString();
        }

        public string GetOsName()
        {
            return "Android";
        }

        public string GetSystemVersion()
        {
            return Build.VERSION.Sdk;
        }
    }
}
