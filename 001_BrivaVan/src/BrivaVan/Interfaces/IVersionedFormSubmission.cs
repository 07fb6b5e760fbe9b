/*
 * Updates a form schema submission from newly answered question items; locationType is a nullable
 * int.
 */
using System.Collections.Generic;
using Caltemex.Obnedor.DomainObject.FormsSchema;

namespace BrivaVan.Interfaces
{
    public interface IVersionedFormSubmission
    {
        void UpdateFormSchemaSubmission(IEnumerable<IQuestionItem> newlyAnsweredQuestionItems, IFormSchemaSubmission formSchemaSubmission, int? locationType);
    }
}
