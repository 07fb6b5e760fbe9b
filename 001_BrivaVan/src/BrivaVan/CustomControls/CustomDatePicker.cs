/*
 * Makes a date picker styled by the dynamic "CustomerDatePickerStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomDatePicker : DatePicker
    {
        public CustomDatePicker()
        {
            SetDynamicResource(StyleProperty, "CustomerDatePickerStyle");
        }
    }
}
