/*
 * Question and help text for one culture, with the culture key inherited from TranslationBase.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;

    public class FieldTranslation : TranslationBase
    {
        [JsonProperty("question")]
        public string QuestionText { get; set; }

        [JsonProperty("helptext")]
        public string HelpText { get; set; }
    }
}
