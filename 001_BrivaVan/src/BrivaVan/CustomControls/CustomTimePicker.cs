using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// TimePicker that takes its look from the CustomTimePickerStyle resource key.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
        public CustomTimePicker()
        {
            SetDynamicResource(StyleProperty, "CustomTimePickerStyle");
        }
    }
}
