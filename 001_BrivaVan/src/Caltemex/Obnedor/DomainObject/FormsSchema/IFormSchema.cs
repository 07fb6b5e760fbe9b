/*
 * Describes a published form by form id, published Guid and schema version, together with its
 * field schemas.
 */
using System;
using System.Collections.Generic;

namespace Caltemex.Obnedor.DomainObject.FormsSchema
{
    public interface IFormSchema
    {
        int FormId { get; set; }
        Guid PublishedId { get; set; }
        string SchemaVersion { get; set; }
        IEnumerable<IFieldSchema> Fields { get; set; }
    }
}
