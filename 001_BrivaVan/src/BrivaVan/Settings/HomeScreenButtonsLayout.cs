/*
 * Button layout styles 0 to 3; Default is 0.
 */
namespace BrivaVan.Settings
{
    public enum HomeScreenButtonsLayout
    {
        Default = 0,
        RoundedCorner = 1,
        Circle = 2,
        Square = 3
    }
}
