/*
 * One submitted answer, holding the field's id and a value of any JSON type.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;

    public class FieldSchemaSubmission
    {
        [JsonProperty("fieldid")]
        public int FieldId { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Json.NET writes it under the name PhotoAnswer as a base64
        /// string.
        /// </summary>
        public byte[] PhotoAnswer { get; set; }

        [JsonProperty("notApplicable")]
        public bool notApplicable { get; set; }
    }
}
