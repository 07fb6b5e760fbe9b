/*
 * Incident save contract: Execute takes the incident, comment, status ids, photos, employee, form
 * and GPS data, while UploadIncidentPhotos takes no arguments.
 */
using System.Threading.Tasks;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.ViewModels;

namespace BrivaVan.Interfaces
{
    public interface ISaveIncidentWorkflow
    {
        Task<OperationResult> Execute(bool isNewIncident, ServiceDelivery_Incidents incident, string comment, int statusId, PhotoItem[] photoItems, int employeeId, int baseStatus, FormItem formItem, GPSData gPSData);
        Task<OperationResult> UploadIncidentPhotos();
    }
}
