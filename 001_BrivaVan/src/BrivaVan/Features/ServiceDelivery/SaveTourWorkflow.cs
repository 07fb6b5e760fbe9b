/*
 * Records a tour start or completion in the local database. It saves the tour row, adds a tour log
 * with the state and GPS position, and on completion has the data service update the tour's
 * duration. Execute runs SaveOrUpdateTour first, then SaveServiceDeliveryTourLog. The data service
 * comes from Xamarin.Forms DependencyService, not from the constructor parameters. Execute returns
 * an Ok result with "Saved", or an UnexpectedError result with "TryAgain" when no log comes back.
 */
using System;

using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Features.ServiceDelivery
{
    public class SaveTourWorkflow : ISaveTourWorkflow
    {
        private readonly IApplicationProperties _applicationProperties;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;

        public SaveTourWorkflow(IApplicationProperties applicationProperties, ILoggingService loggingService ,ITranslator translator)
        {
            _applicationProperties = applicationProperties;
            _loggingService = loggingService;
            // The data service is resolved once, at construction. An IDataService implementation
            // must therefore be registered with DependencyService before this workflow is created.
            _dataService = Xamarin.Forms.DependencyService.Get<IDataService>();
            _translator = translator;
        }

        /// <summary>
        /// gpsData must not be null, because its Lat and Lng values are read for the log.
        /// </summary>
        public OperationResult Execute(GPSData gpsData, ServiceDelivery_Tour tour, TourState tourState)
        {
            //Save or update Tour based on state
            SaveOrUpdateTour(tour, tourState);

            //Save tour log
            var serviceTourLog = SaveServiceDeliveryTourLog(tour, tourState, gpsData.Lat, gpsData.Lng);
            if (serviceTourLog == null)
                return new OperationResult(new OperationDetail((int)ErrorStatuses.UnexpectedError, "TryAgain", ""));

            return new OperationResult(new OperationDetail((int)ErrorStatuses.Ok, "Saved", ""));
        }

        private void SaveOrUpdateTour(ServiceDelivery_Tour tour, TourState tourState)
        {
            // States other than Started and Completed write no tour row but still get a log entry.
            if (tourState == TourState.Started)
            {
                InsertTour(tour);
            }
            else if (tourState == TourState.Completed)
            {
                // An update differs from an insert only in the false second argument passed to
                // InsertOrUpdateVersionedItem.
                UpdateTour(tour);
            }
        }

        private ServiceDelivery_TourLog SaveServiceDeliveryTourLog(ServiceDelivery_Tour tour, TourState tourState, double gpsLat, double gpsLong)
        {
            // The log's StateId is the TourState enum's int value. isNewTour is true only for
            // Started, which selects how the log time is chosen.
            var serviceTourLog = CreateNewTourLog(tourState == TourState.Started, tour.Id,tour.StartDate, (int)tourState, gpsLat, gpsLong);
            InsertTourLog(serviceTourLog);

            if (tourState == TourState.Completed)
            {
                // This runs after the completion log has been inserted, so that log is already in
                // the database when the duration is updated.
                _dataService.UpdateDurationForTour(tour.Id);
            }

            return serviceTourLog;
        }

        private void InsertTour(ServiceDelivery_Tour tour)
        {
            _loggingService.Trace("Inserting new tour into db");
            _dataService.InsertOrUpdateVersionedItem(tour);
        }

        private void UpdateTour(ServiceDelivery_Tour tour)
        {
            _loggingService.Trace("Updating existing tour into db");
            _dataService.InsertOrUpdateVersionedItem(tour, false);
        }

        private ServiceDelivery_TourLog CreateNewTourLog(bool isNewTour, Guid tourId, DateTime tourStartDate, int stateId, double gpsLat, double gpsLong)
        {
            // For example, a Started log takes tour.StartDate, so the first log time matches the
            // tour start exactly. A Completed log with a stored DateTimeDiffSecs of -120 takes the
            // time two minutes before UTC now. The stored offset must be a boxed double, or the
            // cast throws.
            var timeNow = isNewTour
                ? tourStartDate   //in the case of a new tour, re-use the tour start date
                : DateTime.UtcNow.AddSeconds((double)_applicationProperties.GetValueForKey("DateTimeDiffSecs"));   //in the case of an updating tour, create a new DateTime value

            var log = new ServiceDelivery_TourLog
            {
                TourId = tourId,
                StateId = stateId,
                LastUpdated = timeNow,
                GPSLatitude = (decimal?)gpsLat,
                GPSLongitude = (decimal?)gpsLong
            };

            log.Id = log.Id;    //this is need in order to generate a new id before insert in the db. This is a known bug with sqlite and this is a workaround.

            return log;
        }

        private void InsertTourLog(ServiceDelivery_TourLog log)
        {
            _loggingService.Trace("InsertTourLog - About to insert new tour log into db");
            // The log is always inserted as a new row, with false passed as the second argument to
            // Insert.
            _dataService.Insert(log, false);
        }

    }
}
