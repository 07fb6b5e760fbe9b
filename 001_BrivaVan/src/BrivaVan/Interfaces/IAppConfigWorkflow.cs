/*
 * Declares async setup calls: custom config fetch and device registration, plus the manager-app
 * calls for registration, site details and employee RFID, each taking its own request model.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.WebService;

namespace BrivaVan.Interfaces
{
    public interface IAppConfigWorkflow
    {
        Task<bool> GetCustomConfig();
        Task<OperationResult> RegisterationWorkFlow(RegisterDeviceRequestData requestData);
        Task<OperationResult> ManangerAppRegisterationWorkFlow(UserAuthTokenRequest requestData);
        Task<OperationResult> ManangerAppSiteDetailsWorkFlow(SiteDetailsRequestData requestData);
        Task<OperationResult> ManagerAppEmployeeRfidWorkflow(EmployeeRfidModel employeeRfidModel);
    }
}
