/*
 * Sets a scheduled-tour timer for a given Tour.
 */
using BrivaVan.Models.Sync;

namespace BrivaVan.Interfaces
{
    public interface IScheduleTourTimerUiService
    {
        void SetScheduleTourTimer(Tour tour);
    }
}
