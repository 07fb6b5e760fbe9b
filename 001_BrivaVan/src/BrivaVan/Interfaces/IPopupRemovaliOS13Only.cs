/*
 * Single check that returns whether a popup is present.
 */
namespace BrivaVan.Interfaces
{
    public interface IPopupRemovaliOS13Only
    {
        bool HasPopup();
    }
}
