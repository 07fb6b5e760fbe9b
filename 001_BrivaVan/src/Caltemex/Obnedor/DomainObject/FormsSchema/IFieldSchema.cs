/*
 * Describes one form field: an id serialized as fieldid, a field type string, and a QuestionType
 * that Json.NET skips.
 */
using Caltemex.Obnedor.DomainObject.POCOs.Forms;
using Newtonsoft.Json;

namespace Caltemex.Obnedor.DomainObject.FormsSchema
{
    public interface IFieldSchema
    {
        [JsonProperty("fieldid")]
        int Id { get; set; }

        string FieldType { get; }

        [JsonIgnore]
        QuestionType QuestionType { get; }
    }
}
