/*
 * Shared base for every 1.0.0 field class, holding the JSON properties common to all fields, while
 * each subclass fixes FieldType and QuestionType.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;
    using System.Collections;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public abstract class FieldBase : IFieldSchema
    {

        #region Schema required

        /// <summary>
        /// Get-only, so serialization writes the subclass value but deserialization never sets it;
        /// the converter picks the subclass from this key instead.
        /// </summary>
        [JsonProperty("fieldtype")]
        public abstract string FieldType { get; }

        [JsonProperty("ispointed")]
        public bool isPointed { get; set; }

        /// <summary>
        /// Shares the fieldid JSON key with FieldConfig and FieldSchemaSubmission entries.
        /// </summary>
        [JsonProperty("fieldid")]
        public int Id { get; set; }

        [JsonProperty("question")]
        public string QuestionText { get; set; }

        [JsonProperty("helptext")]
        public string HelpText { get; set; }

        [JsonProperty("languages")]
        public IEnumerable<FieldTranslation> Languages { get; set; }

        // Can have other properties as necessary

        #endregion

        // can have non schema properties which don't have to be serialised
        public abstract QuestionType QuestionType { get; }

    }
}
