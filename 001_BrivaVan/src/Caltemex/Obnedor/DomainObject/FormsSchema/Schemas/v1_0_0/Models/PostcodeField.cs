/*
 * A postcode field, identified by fieldtype postcode and resolved through the key postcode_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class PostcodeField : FieldBase
    {
        public override string FieldType => "postcode";

        public override QuestionType QuestionType => QuestionType.Postcode;
    }
}
