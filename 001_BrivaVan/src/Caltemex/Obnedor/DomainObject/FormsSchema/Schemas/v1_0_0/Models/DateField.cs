/*
 * A date field with optional min and max dates and a flag for time entry, registered under
 * date_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using System;

    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    using Newtonsoft.Json;

    public class DateField : FieldBase
    {
        public override string FieldType => "date";

        /// <summary>
        /// Nullable, so a missing or null min stays null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("min")]
        public DateTime? MinDate { get; set; }

        [JsonProperty("max")]
        public DateTime? MaxDate { get; set; }

        [JsonProperty("allowtime")]
        public bool AllowTimeEntry { get; set; }

        public override QuestionType QuestionType => QuestionType.Date;
    }
}
