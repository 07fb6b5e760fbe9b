/*
 * Makes a vertical stack layout whose style comes from the "ActionItemLayoutStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class ActionItemLayout : StackLayout
    {
        public ActionItemLayout()
        {
            Orientation = StackOrientation.Vertical;
            SetDynamicResource(StyleProperty, "ActionItemLayoutStyle");
        }
    }
}
