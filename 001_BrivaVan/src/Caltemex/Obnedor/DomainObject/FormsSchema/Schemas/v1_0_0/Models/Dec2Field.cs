/*
 * A decimal field with fieldtype dec2, whose min and max are doubles; JSON without min or max
 * leaves them at 0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class Dec2Field : FieldBase
    {
        public override string FieldType => "dec2";

        [JsonProperty("min")]
        public double MinDouble { get; set; }

        [JsonProperty("max")]
        public double MaxDouble { get; set; }

        public override QuestionType QuestionType => QuestionType.Decimal;
    }
}
