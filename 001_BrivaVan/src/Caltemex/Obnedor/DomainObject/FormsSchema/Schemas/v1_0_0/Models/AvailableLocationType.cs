/*
 * One location type a form offers, with an integer locationtypeid and its description, both under
 * lowercase JSON keys.
 */
using Caltemex.Obnedor.DomainObject.POCOs.Forms;
using Newtonsoft.Json;

namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    public class AvailableLocationType
    {
        #region Schema required

        [JsonProperty("locationtypeid")]
        public int LocationTypeId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        #endregion
    }
}
