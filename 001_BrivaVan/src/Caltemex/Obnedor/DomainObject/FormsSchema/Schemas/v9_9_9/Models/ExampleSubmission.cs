using System;

using Newtonsoft.Json;

namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v9_9_9.Models
{
	// This a class stub of schema required e.g. strings as strings, etc. as would have been previously agreed as part of schema definition
    public class ExampleSubmission : IFormSchemaSubmission
    {
        public ExampleSubmission()
        {
            // Preset so that serialized submissions carry the version used to pick this class when
            // the JSON is read back.
            SchemaVersion = "9.9.9";
        }

        #region Schema required

        [JsonProperty("publishedid")]
        public Guid PublishedId { get; set; }

        [JsonProperty("submissionid")]
        public Guid SubmissionId { get; set; }

        [JsonProperty("schemaversion")]
        public string SchemaVersion { get; set; }

        // Can have other properties as necessary

        #endregion
    }
}
