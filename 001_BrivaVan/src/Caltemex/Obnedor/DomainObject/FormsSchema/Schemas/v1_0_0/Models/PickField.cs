/*
 * A pick field whose options come from the inherited picklist, registered under pick_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class PickField : PicklistBasedField
    {
        public override string FieldType => "pick";

        public override QuestionType QuestionType => QuestionType.Picklist;
    }
}
