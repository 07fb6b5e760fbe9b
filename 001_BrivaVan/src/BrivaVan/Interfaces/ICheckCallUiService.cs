/*
 * Declares one call that returns the CheckCallUiInfo model.
 */
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    public interface ICheckCallUiService
    {
        CheckCallUiInfo GetCheckCallUiInfo();
    }
}
