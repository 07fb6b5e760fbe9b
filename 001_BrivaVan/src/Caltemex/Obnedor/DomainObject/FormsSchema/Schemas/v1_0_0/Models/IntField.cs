/*
 * An integer field with fieldtype int, whose min and max default to 0 when the JSON omits them.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class IntField : FieldBase
    {
        public override string FieldType => "int";

        [JsonProperty("min")]
        public int MinInteger { get; set; }

        [JsonProperty("max")]
        public int MaxInteger { get; set; }

        public override QuestionType QuestionType => QuestionType.Integer;
    }
}
