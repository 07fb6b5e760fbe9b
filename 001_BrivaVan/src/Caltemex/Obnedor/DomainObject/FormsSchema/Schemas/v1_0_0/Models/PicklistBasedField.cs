/*
 * Abstract base that adds a picklist of string options; PickField and SelectionListField derive
 * from it.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public abstract class PicklistBasedField : FieldBase
    {
        #region Schema required

        [JsonProperty("picklist")]
        public IEnumerable<string> Picklist { get; set; }

        #endregion

    }
}
