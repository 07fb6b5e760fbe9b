/*
 * Makes a button styled by the dynamic "IconButtonStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomIconButton : Button
    {
        public CustomIconButton()
        {
            SetDynamicResource(StyleProperty, "IconButtonStyle");
        }
    }
}
