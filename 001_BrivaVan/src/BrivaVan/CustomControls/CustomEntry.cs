/*
 * Makes a text entry, styled by the dynamic "EntryStyle" resource, that carries three bindable
 * settings: an underline color as a hex string, a numeric flag and a flag for clearing. The class
 * only stores these values and does not act on them itself. Because they are bindable, styles,
 * bindings or XAML can set them.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomEntry : Entry
    {
        #region Property
        /// <summary>
        /// The default hex color is used until SetUnderlineColor or a style gives another value.
        /// </summary>
        public static readonly BindableProperty UnderlineColorProperty = BindableProperty.CreateAttached(
                                    "UnderlineColor", typeof(string), typeof(CustomEntry), "#FF0000");

        /// <summary>
        /// Both flags default to false, so a plain entry is neither numeric nor marked as lacking
        /// clear.
        /// </summary>
        public static readonly BindableProperty IsNumericProperty = BindableProperty.CreateAttached(
                                    "IsNumeric", typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty IsClearNotAvailableProperty = BindableProperty.CreateAttached(
                                    "IsClearNotAvailable", typeof(bool), typeof(CustomEntry), false);

        public bool IsNumeric
        {
            get { return (bool)GetValue(IsNumericProperty); }
            set { SetValue(IsNumericProperty, value); }
        }

        public bool IsClearNotAvailable
        {
            get { return (bool)GetValue(IsClearNotAvailableProperty); }
            set { SetValue(IsClearNotAvailableProperty, value); }
        }

        /// <summary>
        /// The underline color is reached through these methods, not through a property.
        /// </summary>
        public string GetUnderlineColor() { return (string)GetValue(UnderlineColorProperty); }
        public void SetUnderlineColor(string value) { SetValue(UnderlineColorProperty, value); }
        #endregion


        public CustomEntry()
        {
            SetDynamicResource(StyleProperty, "EntryStyle");
        }
    }
}
