/*
 * Makes a button whose style comes from the "LoginButtonStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
            SetDynamicResource(StyleProperty, "LoginButtonStyle");
        }
    }
}
