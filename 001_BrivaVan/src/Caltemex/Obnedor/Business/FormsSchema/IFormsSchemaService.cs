/*
 * Declares JSON round trips for form schemas and form submissions, each with a to-JSON call and a
 * from-JSON call.
 */
using Caltemex.Obnedor.DomainObject.FormsSchema;

namespace Caltemex.Obnedor.Business.FormsSchema
{
    public interface IFormsSchemaService
    {
        string FormSchemaToJson(IFormSchema Form);
        IFormSchema JsonToFormSchema(string json);

        string FormSubmissionToJson(IFormSchemaSubmission Form);
        IFormSchemaSubmission JsonToFormSubmission(string json);
    }
}
