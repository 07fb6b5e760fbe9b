/*
 * A picker that adds two bindable properties, UnderlineLength (default 0) and PageName (default
 * null), read and written through Get/Set methods, and takes its look from the
 * "SingleLinePickerStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// CustomPicker shown on a single line. PageName, when set, makes the Android renderer offer
    /// its own choice dialog.
    /// </summary>
    public class SingleLinePicker : CustomPicker
    {
        /// <summary>
        /// Created as attached, but the Get/Set methods below read and write it on this picker
        /// itself.
        /// </summary>
        public static readonly BindableProperty UnderlineLengthProperty = BindableProperty.CreateAttached(
            "UnderlineLength", typeof(int), typeof(SingleLinePicker), 0);

        public static readonly BindableProperty PageNameProperty = BindableProperty.CreateAttached(
            "PageName", typeof(string), typeof(SingleLinePicker), null);

        public int GetUnderlineLength() { return (int)GetValue(UnderlineLengthProperty); }
        public void SetUnderlineLength(int value) { SetValue(UnderlineLengthProperty, value); }

        public string GetPageName() { return (string)GetValue(PageNameProperty); }
        public void SetPageName(string value) { SetValue(PageNameProperty, value); }

        public SingleLinePicker()
        {
            // A dynamic resource is looked up at runtime, so the style follows later changes to
            // that resource key.
            SetDynamicResource(StyleProperty, "SingleLinePickerStyle");
        }
    }
}
