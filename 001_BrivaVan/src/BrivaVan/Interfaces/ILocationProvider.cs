/*
 * Location contract built on Plugin.Geolocator's IGeolocator: start and stop listening, fetch one
 * position within a timeout that defaults to 30 seconds, show an address on a map, and validate
 * status.
 */
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using BrivaVan.Models;

namespace BrivaVan.Interfaces
{
    public interface ILocationProvider
    {
        void StartListeningLocation(IGeolocator locator);
        void StopListeningLocation(IGeolocator locator);
        Task<(GPSData gpsData, OperationDetail operationDetail)> GetLocationAsync(int seconds = 30);
        void ShowOnTheMap(string address);
        Task<OperationDetail> ValidateLocationStatus(IGeolocator locator);
    }
}
