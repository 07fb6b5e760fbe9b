/*
 * Synchronous tour save from GPS data, a tour and its TourState.
 */
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface ISaveTourWorkflow
    {
        OperationResult Execute(GPSData gpsData, ServiceDelivery_Tour tour, TourState tourState);
    }
}
