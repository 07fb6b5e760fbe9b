/*
 * A telephone field, written with fieldtype telephone and resolved from the container under
 * telephone_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class TelephoneField : FieldBase
    {
        public override string FieldType => "telephone";

        public override QuestionType QuestionType => QuestionType.Telephone;
    }
}
