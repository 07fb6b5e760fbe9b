using Xamarin.Forms;
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    /// <summary>
    /// Persistent key-value storage of application properties.
    /// </summary>
    public interface IApplicationProperties
    {
        /// <summary>
        /// isFlushRequired false defers the write until SaveAllProperties.
        /// </summary>
        void SaveProperty(string key, object value, bool isFlushRequired = true);
        object GetValueForKey(string key);
        /// <summary>
        /// Saves and returns defaultValue when the key is missing.
        /// </summary>
        object GetValueForKeyWithDefault(string key, object defaultValue, bool isFlushRequired = true);
        bool ContainsKey(string key);
        void Delete(string key);
        void SaveAllProperties();
        string GetDeviceId();
    }
}
