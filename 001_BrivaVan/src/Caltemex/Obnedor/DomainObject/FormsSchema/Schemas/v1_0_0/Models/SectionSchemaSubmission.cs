/*
 * The answers given in one section, matched to the schema's section by sectionid and listed under
 * fieldvalues.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class SectionSchemaSubmission
    {
        [JsonProperty("sectionid")]
        public int SectionId { get; set; }

        #region Schema required

        [JsonProperty("fieldvalues")]
        public IEnumerable<FieldSchemaSubmission> FieldValues { get; set; }

        #endregion
    }
}
