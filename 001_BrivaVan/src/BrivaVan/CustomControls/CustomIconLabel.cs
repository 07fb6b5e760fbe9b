/*
 * Makes a label whose style comes from the "IconLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomIconLabel : Label
    {
        public CustomIconLabel()
        {
            SetDynamicResource(StyleProperty, "IconLabelStyle");
        }
    }
}
