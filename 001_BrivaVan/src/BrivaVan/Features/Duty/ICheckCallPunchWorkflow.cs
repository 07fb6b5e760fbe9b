/*
 * Declares one async check call punch that takes sin, pin and a CallList.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.WebService;

namespace BrivaVan.Features.Duty
{
    public interface ICheckCallPunchWorkflow
    {
        Task<OperationResult> PunchCheckCallAsync(string sin, string pin, CallList callList);
    }
}
