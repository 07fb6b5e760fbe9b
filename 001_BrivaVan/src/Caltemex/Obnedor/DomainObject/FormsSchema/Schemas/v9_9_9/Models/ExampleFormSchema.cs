using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v9_9_9.Models
{
	// This a class stub of schema required e.g. strings as strings, enums as enums etc. as would have been previously agreed as part of schema definition
    public class ExampleFormSchema : IFormSchema
    {
        public ExampleFormSchema()
        {
            // Preset so that a new instance serializes with its own version, which the service
            // reads back to pick this class.
            SchemaVersion = "9.9.9";
        }

        #region Schema required

        [JsonProperty("formid")]
        public int FormId { get; set; }

        [JsonProperty("publishedid")]
        public Guid PublishedId { get; set; }

        [JsonProperty("schemaversion")]
        public string SchemaVersion { get; set; }

        /// <summary>
        /// Each element is built by the converter from its "fieldtype" and the version of the form
        /// around it.
        /// </summary>
        [JsonProperty("fields")]
        public IEnumerable<IFieldSchema> Fields { get; set; }

        // Can have other properties as necessary

        #endregion

        // can have additional non schema properties

        [JsonProperty("additionalstuff")]
        public string AdditionalStuff { get; set; }
    }
}
