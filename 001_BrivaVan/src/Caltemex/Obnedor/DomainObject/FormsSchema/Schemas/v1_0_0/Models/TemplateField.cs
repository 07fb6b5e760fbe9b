/*
 * A template field that carries an image as a base64 string under base64image; its QuestionType is
 * Image.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class TemplateField : FieldBase
    {
        public override string FieldType => "template";

        [JsonProperty("base64image")]
        public string Base64Image { get; set; }

        public override QuestionType QuestionType => QuestionType.Image;
    }
}
