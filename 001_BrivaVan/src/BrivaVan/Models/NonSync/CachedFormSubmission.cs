using System;
using SQLite;

namespace BrivaVan.Models.NonSync
{
    /// <summary>
    /// The latest JSON of a form submission waiting to be pushed, in the cache database.
    /// </summary>
    [Table("CachedFormSubmission")]
    public class CachedFormSubmission
    {
        [PrimaryKey]
        public Guid SubmissionId { get; set; }

        public Guid PublishedId { get; set; }

        public string JsonSubmission { get; set; }

        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// A FormSubmissionStatus value.
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 1 when the row may be deleted once pushed, else 0.
        /// </summary>
        public int CanDelete { get; set; }
    }
}
