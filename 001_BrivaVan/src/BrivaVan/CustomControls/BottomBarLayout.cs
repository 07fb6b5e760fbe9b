/*
 * Makes a stack layout styled by the dynamic "BottomBarLayoutStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class BottomBarLayout : StackLayout
    {
        public BottomBarLayout()
        {
            SetDynamicResource(StyleProperty, "BottomBarLayoutStyle");
        }
    }
}
