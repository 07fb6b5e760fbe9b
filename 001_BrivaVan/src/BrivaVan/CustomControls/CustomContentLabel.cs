/*
 * Makes a label styled by the dynamic "CustomContentLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomContentLabel : Label
    {
        public CustomContentLabel()
        {
            SetDynamicResource(StyleProperty, "CustomContentLabelStyle");
        }
    }
}
