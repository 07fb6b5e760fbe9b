/*
 * Font choices numbered 0 to 4; Aller is the default.
 */
namespace BrivaVan.Settings
{
    public enum ListedFont
    {
        Aller = 0,
        Josefin = 1,
        SourceSans = 2,
        OpenSans = 3,
        Nobile = 4
    }
}
