using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// Icon label of the location manager app, styled by "ManagerAppCustomIconStyle".
    /// </summary>
    public class ManagerAppCustomIconLabel : Label
    {
        public ManagerAppCustomIconLabel()
        {
            SetDynamicResource(StyleProperty, "ManagerAppCustomIconStyle");
        }
    }
}
