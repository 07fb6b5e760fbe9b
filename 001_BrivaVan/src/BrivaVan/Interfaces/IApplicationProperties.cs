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
        /// saveImmediately false defers the write until SaveAllProperties.
        /// </summary>
        void SaveProperty(string key, object value, bool saveImmediately = true);
        object GetValueForKey(string key);
        /// <summary>
        /// Saves and returns defaultValueToSave when the key is missing.
        /// </summary>
        object GetValueForKeyWithDefault(string key, object defaultValueToSave, bool saveImmediately = true);
        bool ContainsKey(string key);
        void Delete(string key);
        void SaveAllProperties();
    }
}
