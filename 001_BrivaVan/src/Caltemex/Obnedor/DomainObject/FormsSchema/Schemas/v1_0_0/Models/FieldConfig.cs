/*
 * Settings for one field within a section, found by its fieldid, such as whether the field is
 * mandatory.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;

    public class FieldConfig
    {
        // Can contain other properties as necessary
        [JsonProperty("fieldid")]
        public int FieldId { get; set; }

        [JsonProperty("mandatory")]
        public bool Mandatory { get; set; }
    }
}
