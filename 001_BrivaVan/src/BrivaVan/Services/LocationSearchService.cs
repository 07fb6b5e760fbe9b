/*
 * Builds readable paths for site locations by following each location's ParentId up through a
 * supplied list of locations. Search results come from the data service, and each result's Name is
 * then replaced with its full ancestor path joined by " > ". Other methods return a location's
 * ancestors nearest-first, or a location's name together with its path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;
using Unity;

namespace BrivaVan.Services
{
    public class LocationSearchService : ILocationSearchService
    {
        readonly IConfigurationManager _configurationManager;
        readonly IDataService _dataService;
        readonly IDependencyServiceWrapper _dependencyService;

        [InjectionConstructor]
        public LocationSearchService(IConfigurationManager configurationManager, IDependencyServiceWrapper dependencyService)
        {
            _configurationManager = configurationManager;
            _dependencyService = dependencyService;
            // The data service is resolved from the dependency wrapper once, at construction.
            _dataService = _dependencyService.Get<IDataService>();
        }

        /// <summary>
        /// Takes the data service directly, without going through the dependency wrapper.
        /// </summary>
        public LocationSearchService(IConfigurationManager configurationManager, IDataService dataService)
        {
            _configurationManager = configurationManager;
            _dataService = dataService;
        }

        public IList<SiteLocation> GetSiteLocationsBySearch(IList<SiteLocation> allSiteLocations, string siteId, string searchText)
        {
            // Null or empty search text returns all of the site's locations. Any other text
            // returns only the active locations that match by name.
            var locations = string.IsNullOrEmpty(searchText) ? _dataService.GetSiteLocations(null, siteId, "") : _dataService.GetActiveSiteLocationsBySiteIdAndName(siteId, searchText);
            // Rewrites Name on the returned objects in place, so a match "Lowest" comes back as
            // "Level1 > Level2 > Lowest".
            AddParentLocationToChild(locations, allSiteLocations);
            return locations;
        }

        /// <summary>
        /// Form Lowest to Highest
        /// 1) Lowest = 1200  - matched
        /// 2) Level2 = 1100
        /// 3) Level1 = 1000
        /// </summary>
        public IList<SiteLocation> GetLocationPathOfThisLocation(SiteLocation location, IList<SiteLocation> allSiteLocations)
        {
            IList<SiteLocation> parents = new List<SiteLocation>();
            if (location.ParentId != null)
            {
                if (location.ParentId.Value != Guid.Empty)
                {
                    // A parent Id that is absent from allSiteLocations ends the chain at this
                    // point.
                    var parentLocation = allSiteLocations.Where(a => a.Id == location.ParentId.Value).FirstOrDefault();
                    if (parentLocation != null)
                    {
                        parents.Add(parentLocation);
                        // The parent is added before its own ancestors, so 1200 yields [1100,
                        // 1000]. The location itself is never included.
                        parents = parents.Concat(GetLocationPathOfThisLocation(parentLocation, allSiteLocations)).ToList();
                    }
                }
            }
            return parents;
        }

        /// <summary>
        /// Get full path and name
        /// </summary>
        public (string pagetTitle, string fullPath) GetLocationNameAndPath(string siteId, Guid locationId)
        {
            string name = string.Empty;
            string path = string.Empty;

            var allLocations = _dataService.GetSiteLocations(null, siteId, "");
            if (locationId != Guid.Empty)
            {
                var location = allLocations.Where(a => a.Id == locationId).FirstOrDefault();
                if (location != null)
                {
                    name = location.Name;
                    // The result is the full path including the location's own name, plus a
                    // trailing separator, e.g. "Level1 > Level2 > Lowest > ". An empty or unknown
                    // id returns two empty strings.
                    path += GetParentRoot(location, allLocations) + " > ";
                }
            }

            return (name, path);
        }

        void AddParentLocationToChild(IList<SiteLocation> siteLocations, IList<SiteLocation> allSiteLocations)
        {
            foreach (var location in siteLocations)
            {
                location.Name = GetParentRoot(location, allSiteLocations);
            }
        }

        /// <summary>
        /// From highest Level to Lowest
        /// 1) Level1 = 1000
        /// 2) Level2 = 1100
        /// 3) Lowest = 1200  - matched
        /// </summary>
        string GetParentRoot(SiteLocation location, IList<SiteLocation> allSiteLocations)
        {
            string path = string.Empty;
            if (location.ParentId != null)
            {
                if (location.ParentId.Value != Guid.Empty)
                {
                    var parentLocation = allSiteLocations.Where(a => a.Id == location.ParentId.Value).FirstOrDefault();
                    if (parentLocation != null)
                    {
                        // Recursing before appending puts the topmost ancestor leftmost.
                        path += GetParentRoot(parentLocation, allSiteLocations) + " > ";
                    }
                }
            }
            // The location's own name always comes last. With no parent found, the path is just
            // the name.
            path += location.Name;
            return path;
        }
    }
}
