/*
 * A rating field whose integer min and max give its range, both 0 when absent from the JSON.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class RatingField : FieldBase
    {
        public override string FieldType => "rating";

        [JsonProperty("min")]
        public int MinRating { get; set; }

        [JsonProperty("max")]
        public int MaxRating { get; set; }

        public override QuestionType QuestionType => QuestionType.Rating;
    }
}
