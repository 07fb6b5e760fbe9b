/*
 * Makes a label styled by the dynamic "CustomDarkIconLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomDarkIconLabel : Label
    {
        public CustomDarkIconLabel()
        {
            SetDynamicResource(StyleProperty, "CustomDarkIconLabelStyle");
        }
    }
}
