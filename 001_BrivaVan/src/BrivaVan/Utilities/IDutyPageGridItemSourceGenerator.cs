/*
 * Returns duty page grid items for a site id, optionally limited to favorites.
 */
using System.Collections.Generic;
using BrivaVan.Models;

namespace BrivaVan.Utilities
{
    public interface IDutyPageGridItemSourceGenerator
    {
        List<DutyPageGridItem> GetDutyPageGridItems(int siteId, bool isFavoriteOnly);
    }
}
