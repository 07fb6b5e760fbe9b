/*
 * Makes an editor whose style comes from the "EditorStyle" resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {
            SetDynamicResource(StyleProperty, "EditorStyle");
        }
    }
}
