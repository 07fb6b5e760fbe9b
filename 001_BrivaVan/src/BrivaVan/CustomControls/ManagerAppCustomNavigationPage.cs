namespace BrivaVan.CustomControls
{
    /// <summary>
    /// The location manager app's navigation page: the same font and title colour properties as
    /// CustomNavigationPage, styled by its own "ManagerAppCustomNavigationPageStyle".
    /// </summary>
    public class ManagerAppCustomNavigationPage : CustomNavigationPage
    {
    }
}
