/*
 * Makes a label whose style comes from the "LabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {
            SetDynamicResource(StyleProperty, "LabelStyle");
        }
    }
}
