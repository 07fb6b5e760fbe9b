/*
 * Form schema contract: partial population from a schema, full population that also takes a
 * submission, and lookup by submission and published Guids.
 */
using System;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using BrivaVan.Models.Forms.UI;

namespace BrivaVan.Interfaces
{
    public interface IVersionedFormRetriever
    {
        void PartiallyPopulateForm(IFormSchema formSchema, FormItem form);
        void FullyPopulateForm(IFormSchema formSchema, IFormSchemaSubmission formSubmission, FormItem form);
        IFormSchemaSubmission GetVersionedFormSchemaSubmission(Guid submissionId, Guid publishedId);
    }
}
