/*
 * Makes a label styled by the dynamic "CustomLightLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomLightLabel : Label
    {
        public CustomLightLabel()
        {
            SetDynamicResource(StyleProperty, "CustomLightLabelStyle");
        }
    }
}
