using System;
using SQLite;

namespace BrivaVan.Models.NonSync
{
    /// <summary>
    /// A photo answer waiting to be uploaded, keyed by submission, published form, section and
    /// field, in the cache database.
    /// </summary>
    [Table("CachedFormPhoto")]
    public class CachedFormPhoto
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public Guid SubmissionId { get; set; }

        public Guid PublishedId { get; set; }

        public int SectionId { get; set; }

        public int FieldId { get; set; }

        public byte[] ImageBytes { get; set; }
    }
}
