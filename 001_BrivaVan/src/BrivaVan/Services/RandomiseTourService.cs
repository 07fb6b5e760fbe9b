/*
 * Puts a tour's locations into a random visiting order and caches that order so it stays the same
 * for a tour already under way. For a tour whose StateId is 0, RandomiseLocationsWorkflow shuffles
 * afresh. Any other tour uses cached locations when some exist. Without them, visited locations
 * stay first, the rest are shuffled and the result is cached as Started. UpdateCachedTourLocations
 * writes or deletes the cache only for tours with RandomiseTour set, and ReinitialiseOrder
 * renumbers Order from 0 after every shuffle.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models.NonSync;
using Unity;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    public class RandomiseTourService : IRandomiseTourService
    {
        private readonly IDataService _dataService;
        private readonly IDependencyServiceWrapper _dependencyServiceWrapper;
        private readonly IAutoMapper _autoMapper;

        /// <summary>
        /// Unity uses this constructor; the data service is fetched through the dependency service
        /// wrapper.
        /// </summary>
        [InjectionConstructor]
        public RandomiseTourService(IDependencyServiceWrapper dependencyServiceWrapper, IAutoMapper autoMapper)
        {
            _dependencyServiceWrapper = dependencyServiceWrapper;
            _dataService = _dependencyServiceWrapper.Get<IDataService>();
            _autoMapper = autoMapper;
        }

        public RandomiseTourService(IDependencyServiceWrapper dependencyServiceWrapper,
                                    IAutoMapper autoMapper,
                                    IDataService dataService)
        {
            _dependencyServiceWrapper = dependencyServiceWrapper;
            _dataService = dataService;
            _autoMapper = autoMapper;
        }

        /// <summary>
        /// When StateId is 0 the passed list itself is shuffled and renumbered, so the caller's
        /// list changes too. The other paths return a new list whose items may still have been
        /// updated in place.
        /// </summary>
        public IList<TourLocation> RandomiseLocationsWorkflow(IList<TourLocation> tourLocations, Tour tour)
        {
            if (tour.StateId != 0)
            {
                var cachedTourLocations = _dataService.GetCachedTourLocations(tour.Id);
                if (cachedTourLocations != null && cachedTourLocations.Any())           
                {
                    return GetFromCachedTourLocations(tourLocations, cachedTourLocations);
                }
                return RecreateInProgressRandomLocations(tourLocations, tour);
            }
            Shuffle(tourLocations);
            ReinitialiseOrder(tourLocations);
            return tourLocations;
        }     
      
        private IList<TourLocation> GetFromCachedTourLocations(IList<TourLocation> tourLocations, IList<CachedTourLocation> cachedTourLocations)
        {
            foreach (CachedTourLocation location in cachedTourLocations)
            {
                // First throws if a cached location has no TourDefinitionLocationId match in the
                // passed list.
                var existingLocation = tourLocations.Where(item => item.TourDefinitionLocationId == location.TourDefinitionLocationId).First();
                _autoMapper.Mapper.Map(location, existingLocation);
            }
            // Sorting happens after the cached values are mapped onto the locations, so the order
            // comes from those mapped values.
            tourLocations = tourLocations.OrderBy(item => item.Order).ToList();
            return tourLocations;
        }

        private IList<TourLocation> RecreateInProgressRandomLocations(IList<TourLocation> tourLocations, Tour tour)
        {
            // Example: with A visited and B and C not visited, the result is A followed by B and C
            // in random order, numbered 0, 1 and 2.
            var toBeVisited = tourLocations.Where(item => item.Visited == null).ToList();
            var alreadyVisited = tourLocations.Where(item => item.Visited != null).ToList();     
            Shuffle(toBeVisited);
            var combinedTourLocations = alreadyVisited.Concat(toBeVisited).ToList();
            ReinitialiseOrder(combinedTourLocations);
            // Caching the new order means the next call for this tour takes the cached path
            // instead of shuffling again.
            UpdateCachedTourLocations(TourState.Started, combinedTourLocations, tour);
            return combinedTourLocations;
        }       

        /// <summary>
        /// Only Started and Completed do anything. Started maps each location to a
        /// CachedTourLocation and inserts them all in one call. Completed deletes the tour's cached
        /// locations. Other states and non-random tours leave the cache alone.
        /// </summary>
        public void UpdateCachedTourLocations(TourState tourState, IList<TourLocation> tourLocations, Tour tour)
        {
            if (!tour.RandomiseTour)
            {
                return;
            }
            if (tourState == TourState.Started)
            {
                var TourLocationList = new List<object>();
                foreach (TourLocation item in tourLocations)
                {
                    var cachedLocation = new CachedTourLocation();
                    _autoMapper.Mapper.Map(item, cachedLocation);
                    TourLocationList.Add(cachedLocation);
                }
                _dataService.InsertList(TourLocationList, true);
            }
            else if (tourState == TourState.Completed)
            {
                _dataService.DeleteCachedTourLocation(true, tour.Id);
            }
        }

        /// <summary>
        /// Numbers locations 0, 1, 2 and so on in their current list position.
        /// </summary>
        private void ReinitialiseOrder(IList<TourLocation> tourLocations)
        {
            int order = 0;
            foreach (TourLocation item in tourLocations)
            {
                item.Order = order;
                order++;
            }
        }

        /// <summary>
        /// Walks n down from Count−1 to 1 and swaps item n with a random index k from 0 to n.
        /// Example with three items: n=2 picks k in 0..2, then n=1 picks k in 0..1. Lists of zero
        /// or one item are unchanged.
        /// </summary>
        private void Shuffle(IList<TourLocation> tourLocations)  
        {
            int n = tourLocations.Count;
            Random rand = new Random();
            while (n > 1)
            {
                n--;
                int k = rand.Next(n + 1);
                TourLocation value = tourLocations[k];
                tourLocations[k] = tourLocations[n];
                tourLocations[n] = value;
            }
        }
    }
}
