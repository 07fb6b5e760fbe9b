using System.Globalization;
using System.Reflection;
using System.Resources;

namespace BrivaVan.Resources
{
    /// <summary>
    /// The app's texts in AppResources.resx, embedded as BrivaVan.Resources.AppResources.resources.
    /// </summary>
    public class AppResources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("BrivaVan.Resources.AppResources", typeof(AppResources).GetTypeInfo().Assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// The language texts are looked up in; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }
    }
}
