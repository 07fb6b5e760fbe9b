/*
 * Supplies translated text to XAML: the Text key is looked up first in the running Prism
 * application's resource dictionary, then in the embedded AppResources set for the culture
 * reported by CrossMultilingual, and the key itself is returned if that lookup throws.
 */
using System;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Prism;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.MarkupExtensions
{
    [ContentProperty ("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "BrivaVan.Resources.AppResources";

        /// <summary>
        /// Built on first use and shared by all instances, so the resource set is loaded only once.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null) return string.Empty;
            var ci = CrossMultilingual.Current.CurrentCultureInfo;
            object translation = null;

            if (Prism.PrismApplicationBase.Current.Resources.ContainsKey(Text))
                translation = Prism.PrismApplicationBase.Current.Resources[Text];

            if (translation == null)
            {
                try
                {
                    // For a key missing from a resource set that did load, GetString returns null
                    // instead of throwing, so null can be returned.
                    translation = ResMgr.Value.GetString(Text, ci);
                }
                catch (System.Exception)
                {
                    translation = Text;
                }
            }

            return translation;
        }
    }
}
