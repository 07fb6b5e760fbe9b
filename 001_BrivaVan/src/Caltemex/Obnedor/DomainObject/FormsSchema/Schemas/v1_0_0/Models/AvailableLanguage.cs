/*
 * One language a form offers, read from and written to JSON under the lowercase keys code and
 * description.
 */
using Caltemex.Obnedor.DomainObject.POCOs.Forms;
using Newtonsoft.Json;

namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    public class AvailableLanguage
    {
        #region Schema required

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        #endregion
    }
}
