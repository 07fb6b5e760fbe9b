using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Services
{
    /// <summary>
    /// Keeps the app's key-value state in Application.Current.Properties, which the platform
    /// writes to its storage on SavePropertiesAsync.
    /// </summary>
    public class ApplicationProperties : IApplicationProperties
    {
        public void SaveProperty(string key, object value, bool isFlushRequired = true)
        {
            Application.Current.Properties[key] = value;
            if (isFlushRequired)
            {
                SaveAllProperties();
            }
        }

        /// <summary>
        /// Returns null when the key is missing.
        /// </summary>
        public object GetValueForKey(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value : null;
        }

        public object GetValueForKeyWithDefault(string key, object defaultValue, bool isFlushRequired = true)
        {
            if (!ContainsKey(key))
            {
                SaveProperty(key, defaultValue, isFlushRequired);
            }
            return GetValueForKey(key);
        }

        public bool ContainsKey(string key)
        {
            return Application.Current.Properties.ContainsKey(key);
        }

        public void Delete(string key)
        {
            if (Application.Current.Properties.Remove(key))
            {
                SaveAllProperties();
            }
        }

        /// <summary>
        /// Not awaited: the platform writes the properties in the background.
        /// </summary>
        public void SaveAllProperties()
        {
            _ = Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// The id the server gave the device at registration.
        /// </summary>
        public string GetDeviceId()
        {
            return (string)GetValueForKey(Constants.CLOCK_IN_DEVICE_ID);
        }
    }
}
