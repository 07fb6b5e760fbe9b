/*
 * Async contract that records a heartbeat and completes with no result value.
 */
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface IHeartbeatOperation
    {
        Task RecordHeartbeat();
    }
}
