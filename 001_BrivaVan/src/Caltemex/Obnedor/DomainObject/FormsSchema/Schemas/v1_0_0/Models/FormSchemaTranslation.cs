/*
 * Title, subtitle and help text of a form for one culture, with the culture key inherited from
 * TranslationBase.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;

    public class FormSchemaTranslation : TranslationBase
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        [JsonProperty("helptext")]
        public string HelpText { get; set; }
    }
}
