/*
 * A signature field; its fieldtype is sig, so its registry key is sig_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class SignatureField : FieldBase
    {
        public override string FieldType => "sig";

        public override QuestionType QuestionType => QuestionType.Signature;
    }
}
