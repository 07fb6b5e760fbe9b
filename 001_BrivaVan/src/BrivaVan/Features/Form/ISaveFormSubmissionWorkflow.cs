/*
 * Declares the form submission save steps. UpdateFormItem turns a FormItem and a new FormState
 * into a ServiceDelivery_FormSubmissions record. Execute takes such a record with GPS data, a
 * FormState and an employee id. SaveAnswersToCache stores newly answered questions against a
 * schema submission, with an optional location type.
 */
using System.Collections.Generic;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;

namespace BrivaVan.Features.Form
{
    public interface ISaveFormSubmissionWorkflow
    {
        OperationResult Execute(
            GPSData gpsData,
            ServiceDelivery_FormSubmissions formSubmission,
            FormState tourState,
            int employeeId);

        void SaveAnswersToCache(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems, IFormSchemaSubmission formSchemaSubmission, int? locationType);

        ServiceDelivery_FormSubmissions UpdateFormItem(
            FormItem formItem,
            FormState newFormState,
            bool saveEndDate = true);
    }
}
