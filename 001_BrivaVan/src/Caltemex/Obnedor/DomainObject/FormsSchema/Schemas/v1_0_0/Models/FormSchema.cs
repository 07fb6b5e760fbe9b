/*
 * The 1.0.0 form definition: metadata, translations, sections and the field list, mapped to
 * lowercase JSON keys. Fields is typed by interface, so each entry passes through the schema
 * converter, which picks the concrete field class from its fieldtype.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;

    public class FormSchema : IFormSchema
    {
        /// <summary>
        /// Defaults SchemaVersion to 1.0.0, the key this class is registered under; a schemaversion
        /// in the JSON overwrites it during population.
        /// </summary>
        public FormSchema()
        {
            SchemaVersion = "1.0.0";
        }

        # region Schema required

        [JsonProperty("isscorable")]
        public bool IsScorable { get; set; }

        /// <summary>
        /// Nullable, so an absent or null passmark stays null instead of 0.
        /// </summary>
        [JsonProperty("passmark")]
        public int? Passmark { get; set; }

        [JsonProperty("formid")]
        public int FormId { get; set; }

        /// <summary>
        /// Submissions carry the same value under the same publishedid key.
        /// </summary>
        [JsonProperty("publishedid")]
        public Guid PublishedId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        [JsonProperty("helptext")]
        public string HelpText { get; set; }

        [JsonProperty("allowNotApplicable")]
        public bool allowNotApplicable { get; set; }

        [JsonProperty("languages")]
        public IEnumerable<FormSchemaTranslation> Languages { get; set; }

        [JsonProperty("schemaversion")]
        public string SchemaVersion { get; set; }

        [JsonProperty("sections")]
        public IEnumerable<Section> Sections { get; set; }

        [JsonProperty("fields")]
        public IEnumerable<IFieldSchema> Fields { get; set; }

        [JsonProperty("availablelanguages")]
        public IEnumerable<AvailableLanguage> AvailableLanguages { get; set; }

        [JsonProperty("availablelocationtypes")]
        public IEnumerable<AvailableLocationType> AvailableLocationTypes { get; set; }

        // Can have other properties as necessary

        #endregion
    }
}
