/*
 * Async setup of a scheduled-tour notification, with no result.
 */
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface IScheduleTourOperation
    {
        Task SetScheduleTourNotification();
    }
}
