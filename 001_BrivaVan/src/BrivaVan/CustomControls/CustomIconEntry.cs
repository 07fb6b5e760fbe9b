/*
 * Makes a text entry, styled by the dynamic "CustomIconEntryStyle" resource, that also declares an
 * underline color.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomIconEntry : Entry
    {
        #region Property
        public static readonly BindableProperty UnderlineColorProperty = BindableProperty.CreateAttached(
                                    "UnderlineColor", typeof(string), typeof(CustomEntry), "#FF0000");
        /// <summary>
        /// This auto-property keeps its own value and never reads or writes UnderlineColorProperty.
        /// </summary>
        public string UnderlineColor { get; set; }
        #endregion


        public CustomIconEntry()
        {
            SetDynamicResource(StyleProperty, "CustomIconEntryStyle");
        }
    }
}
