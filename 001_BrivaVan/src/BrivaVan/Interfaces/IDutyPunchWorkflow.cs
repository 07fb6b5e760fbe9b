/*
 * Declares duty punches: one sends a prepared IRequest, the other takes sin, pin and a
 * RequestType, with the login and NFC-scan flags false by default.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IDutyPunchWorkflow
    {
        Task<OperationResult> SendPunchRequestWorkflow(IRequest requestData);
        Task<OperationResult> ExecutePunchRequest(string sin, string pin, RequestType requestType, bool isLogin = false, bool isNFCScan = false);
    }
}
