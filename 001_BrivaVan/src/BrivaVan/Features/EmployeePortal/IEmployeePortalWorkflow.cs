/*
 * Declares one async fetch of employee portal configuration that returns a bool.
 */
using System.Threading.Tasks;

namespace BrivaVan.Features.EmployeePortal
{

    public interface IEmployeePortalWorkflow
    {
        Task<bool> GetEmployeePortalConfig();
    }
}
