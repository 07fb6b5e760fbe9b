/*
 * Exposes a request's GPS data and its RequestType.
 */
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IRequest
    {
        GPSData GetGpsData();
        RequestType GetCallType();
    }
}
