/*
 * Async scan contract that completes with no result.
 */
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface IScannerService
    {
        Task Scan();
    }
}
