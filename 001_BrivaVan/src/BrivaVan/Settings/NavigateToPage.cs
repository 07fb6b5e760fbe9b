/*
 * Navigation targets 0 to 4; None is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum NavigateToPage
    {
        None = 0,
        Home = 1,
        PhotoBookOn = 2,
        Duty = 3,
        Back = 4
    }
}
