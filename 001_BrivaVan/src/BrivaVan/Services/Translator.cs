using BrivaVan.Interfaces;
using BrivaVan.Resources;
using Xamarin.Forms;

namespace BrivaVan.Services
{
    /// <summary>
    /// Looks a key up as TranslateExtension does: first the application resources, where the
    /// configured language's texts and error codes are put, then AppResources in AppResources.Culture.
    /// </summary>
    public class Translator : ITranslator
    {
        /// <summary>
        /// Returns null when neither source has the key, or for no key (an error without a message).
        /// </summary>
        public string GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is string text)
            {
                return text;
            }
            return AppResources.ResourceManager.GetString(key, AppResources.Culture);
        }
    }
}
