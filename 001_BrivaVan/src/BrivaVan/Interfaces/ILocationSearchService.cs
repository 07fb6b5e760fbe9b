/*
 * Site-location lookup contract; the search and path methods receive the full location list from
 * the caller, while GetLocationNameAndPath takes only a site id and a location Guid.
 */
using System;
using System.Collections.Generic;
using BrivaVan.Models.Sync;

namespace BrivaVan.Interfaces
{
    public interface ILocationSearchService
    {
        IList<SiteLocation> GetSiteLocationsBySearch(IList<SiteLocation> allSiteLocations, string siteId, string searchText);
        IList<SiteLocation> GetLocationPathOfThisLocation(SiteLocation location, IList<SiteLocation> allSiteLocations);
        (string pagetTitle, string fullPath) GetLocationNameAndPath(string siteId, Guid locationId);
    }
}
