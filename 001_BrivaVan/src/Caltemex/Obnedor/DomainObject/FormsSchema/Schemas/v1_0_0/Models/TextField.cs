/*
 * A text field whose min and max are ints, both 0 when the JSON omits them.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Newtonsoft.Json;
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class TextField : FieldBase
    {
        public override string FieldType => "text";

        [JsonProperty("min")]
        public int MinLength { get; set; }

        [JsonProperty("max")]
        public int MaxLength { get; set; }

        public override QuestionType QuestionType => QuestionType.Text;
    }
}
