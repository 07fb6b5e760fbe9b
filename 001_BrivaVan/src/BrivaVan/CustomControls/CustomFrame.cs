/*
 * Makes a frame whose style comes from the "FrameStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {
            SetDynamicResource(StyleProperty, "FrameStyle");
        }
    }
}
