/*
 * Declares async calls to list work items for an employee by date range and distance, to request
 * one item with a comment, and to authorize portal credentials.
 */
using System.Threading.Tasks;
using BrivaVan.Models;

namespace BrivaVan.Features.SearchForWork
{
    public interface ISearchForWorkWorkflow
    {
        Task<OperationResult> RetrieveWorkItems(string employeeId, string StartDate, string EndDate, int Distance);
        Task<OperationResult> RequestWorkItem(string employeeId, string dutyId, string eventId, string comment);

        Task<OperationResult> AuthorizePortalCredentials(string username, string password);
    }
}
