using System;
using SQLite;

namespace BrivaVan.Models.NonSync
{
    /// <summary>
    /// A downloaded form schema, one row per published form, in the cache database.
    /// </summary>
    [Table("CachedFormSchema")]
    public class CachedFormSchema
    {
        [PrimaryKey]
        public Guid PublishedId { get; set; }

        /// <summary>
        /// Schema version, e.g. "1.0.0"; picks the versioned form retriever.
        /// </summary>
        public string SchemaVersion { get; set; }

        public string JsonFormSchema { get; set; }
    }
}
