/*
 * A yes/no field; its fieldtype bool joins the version to form the registry key bool_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class BoolField : FieldBase
    {
        public override string FieldType => "bool";

        public override QuestionType QuestionType => QuestionType.Bool;
    }
}
