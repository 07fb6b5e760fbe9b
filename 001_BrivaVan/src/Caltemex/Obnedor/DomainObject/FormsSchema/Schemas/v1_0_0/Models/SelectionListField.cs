/*
 * A selection list field with fieldtype selection that takes its options from the inherited
 * picklist.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class SelectionListField : PicklistBasedField
    {
        public override string FieldType => "selection";

        #region Schema required

        /// <summary>
        /// Nullable, so an absent max stays null rather than 0.
        /// </summary>
        [JsonProperty("max")]
        public int? MaxSelections { get; set; }

        #endregion

        public override QuestionType QuestionType => QuestionType.SelectionList;
    }
}
