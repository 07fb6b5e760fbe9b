/*
 * Identifies a submission by its own Guid plus the published form Guid and schema version.
 */
using System;

namespace Caltemex.Obnedor.DomainObject.FormsSchema
{
    public interface IFormSchemaSubmission
    {
        Guid PublishedId { get; set; }
        string SchemaVersion { get; set; }
        Guid SubmissionId { get; set; }
    }
}
