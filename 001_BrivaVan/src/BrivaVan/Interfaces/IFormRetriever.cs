/*
 * Contract for loading forms: an async call yields form items together with an OperationDetail and
 * a load state, and synchronous members populate, list and serialize forms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using BrivaVan.Data;
using BrivaVan.Features.Form;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Interfaces
{
    public interface IFormRetriever
    {
        Task<(IList<FormItem> formItems, OperationDetail retrievalOpDtl, FormRetriever.FormLoadState loadState)> RetrieveFormItemsForUserContext(string languageCode = null, IList<FormItem> formItems = null);
        (bool isAnyFormLoadError, IList<FormItem> formItems) PartiallyPopulateForms(IList<FormItem> forms);
        /// <summary>
        /// deepPopulation defaults to false; the result is the same FormLoadState type that the
        /// async retrieval reports.
        /// </summary>
        FormRetriever.FormLoadState PopulateForm(FormItem form, bool deepPopulation = false);
        IList<FormItem> GetFormItems(int employeeId, int dutyId, DataService.FormTypeQuery typeQuery = DataService.FormTypeQuery.AdhocFormQuery, int incidentTypeId = 0);
        string FormSubmissionToJson(IFormSchemaSubmission formSchemaSubmission);
    }
}
