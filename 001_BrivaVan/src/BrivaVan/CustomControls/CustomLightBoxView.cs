/*
 * Makes a box view styled by the dynamic "CustomLightBoxViewStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomLightBoxView : BoxView
    {
        public CustomLightBoxView()
        {
            SetDynamicResource(StyleProperty, "CustomLightBoxViewStyle");
        }
    }
}
