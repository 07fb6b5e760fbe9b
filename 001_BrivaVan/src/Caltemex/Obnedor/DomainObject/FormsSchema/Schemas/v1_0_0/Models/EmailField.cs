/*
 * An email field, identified in JSON by fieldtype email and in the container by email_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class EmailField : FieldBase
    {
        public override string FieldType => "email";

        public override QuestionType QuestionType => QuestionType.Email;
    }
}
