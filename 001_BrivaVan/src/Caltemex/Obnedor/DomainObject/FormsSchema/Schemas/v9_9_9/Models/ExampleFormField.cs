namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v9_9_9.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

	// This a class stub of schema required e.g. strings as strings, enums as enums etc. as would have been previously agreed as part of schema definition
    public class ExampleFormField : IFieldSchema
    {
        #region Schema required

        /// <summary>
        /// The JsonProperty names are the wire contract. Renaming them stops existing JSON from
        /// being read into these properties.
        /// </summary>
        [JsonProperty("fieldid")]
        public int Id { get; set; }

        [JsonProperty("fieldtype")]
        public string FieldType { get; set; }

        [JsonProperty("asktheuser")]
        public string AskTheUser { get; set; }

        [JsonProperty("mandatory")]
        public bool Mandatory { get; set; }

        // Can have other properties as necessary

        #endregion

        // can have additional non schema properties
		public QuestionType QuestionType { get; set; }

        public ExampleFormField()
        {
        }
    }
}
