/*
 * Declares synchronous briefing confirmation with GPS data and an async DOB retrieval, both keyed
 * by duty id.
 */
using System.Threading.Tasks;
using BrivaVan.Models;

namespace BrivaVan.Features.Briefing
{
    public interface ISaveBriefingWorkflow
    {
        OperationDetail ConfirmBriefing(GPSData gPSData, int dutyId);
        Task<OperationResult> RetrieveDOB(int dutyId);
    }
}
