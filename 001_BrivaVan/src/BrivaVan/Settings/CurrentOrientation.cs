/*
 * Portrait aliases Portait at 1, so both names compare equal.
 */
namespace BrivaVan.Settings
{
    public enum CurrentOrientation
    {
        LandScapeLeft = 0,
        Portait = 1,
        Portrait = Portait,
        LandScapeRight = 2
    }
}
