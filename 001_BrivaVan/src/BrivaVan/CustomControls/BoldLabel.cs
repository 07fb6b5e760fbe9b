/*
 * Makes a label whose style comes from the "BoldLabelStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class BoldLabel : Label
    {
        public BoldLabel()
        {
            SetDynamicResource(StyleProperty, "BoldLabelStyle");
        }
    }
}
