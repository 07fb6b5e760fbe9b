/*
 * One section of a form, holding its texts and their translations, per-field settings in
 * fieldconfig and a list of location type ids.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class Section
    {
        // Can have other properties as necessary

        [JsonProperty("sectionid")]
        public int SectionId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        [JsonProperty("helptext")]
        public string HelpText { get; set; }

        [JsonProperty("languages")]
        public IEnumerable<SectionTranslation> Languages { get; set; }

        /// <summary>
        /// Each entry refers to a field in FormSchema.Fields through the shared fieldid key.
        /// </summary>
        [JsonProperty("fieldconfig")]
        public IEnumerable<FieldConfig> FieldConfig { get; set; }

        [JsonProperty("locationtypeids")]
        public IEnumerable<int> LocationTypeIds { get; set; }
    }
}
