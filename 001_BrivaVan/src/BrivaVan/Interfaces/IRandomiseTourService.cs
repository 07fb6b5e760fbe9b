/*
 * Tour location contract: a workflow that returns a list of tour locations for a tour, and a void
 * update of cached locations given a TourState.
 */
using System.Collections.Generic;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IRandomiseTourService
    {
        IList<TourLocation> RandomiseLocationsWorkflow(IList<TourLocation> tourLocations, Tour tour);
        void UpdateCachedTourLocations(TourState tourState, IList<TourLocation> tourLocations, Tour tour);
    }
}
