/*
 * Makes a label styled by the dynamic "CustomLoginIconLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomLoginIconLabel : Label
    {
        public CustomLoginIconLabel()
        {
            SetDynamicResource(StyleProperty, "CustomLoginIconLabelStyle");
        }
    }
}
