/*
 * The 1.0.0 submission of a form, holding ids, the schema version, answers grouped by section and
 * an optional location type.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class FormSchemaSubmission : IFormSchemaSubmission
    {
        /// <summary>
        /// Defaults SchemaVersion to 1.0.0, matching its registration key, so a newly built
        /// submission serializes with it.
        /// </summary>
        public FormSchemaSubmission()
        {
            SchemaVersion = "1.0.0";
        }

        #region Schema required

        [JsonProperty("publishedid")]
        public Guid PublishedId { get; set; }

        [JsonProperty("submissionid")]
        public Guid SubmissionId { get; set; }

        [JsonProperty("schemaversion")]
        public string SchemaVersion { get; set; }

        [JsonProperty("sections")]
        public IEnumerable<SectionSchemaSubmission> Sections { get; set; }

        /// <summary>
        /// Nullable, so an absent locationtypeid stays null rather than 0.
        /// </summary>
        [JsonProperty("locationtypeid")]
        public int? LocationTypeId { get; set; }

        // Can have other properties as necessary

        #endregion
    }
}
