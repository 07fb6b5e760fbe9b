/*
 * Abstract base giving every translation class its culture key.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;

    public abstract class TranslationBase
    {
        [JsonProperty("culture")]
        public string Culture { get; set; }
    }
}
