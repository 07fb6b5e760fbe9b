/*
 * Log entry for an incident or form, with a translated status that falls back to the raw status,
 * and a timestamp stored as an invariant-culture string column.
 */
using Prism.Mvvm;
using SQLite;
using BrivaVan.Settings;
using Xamarin.Forms.Internals;

namespace BrivaVan.Models
{
    public class IncidentLog:BaseModel
    {
        public string UserId { get; set; }
        public string EmployeeId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Casts StatusId to the FormState enum; a number with no matching member comes out as the
        /// number itself in text.
        /// </summary>
        public string FormStatus => ((FormState)StatusId).ToString();

        public int StatusId { get; set; }

        public bool IsForm { get; set; }

        private string _translatedStatus;

        public string TranslatedStatus
        {
            // A translation that is null, empty or only whitespace falls back to Status.
            get { return string.IsNullOrWhiteSpace(_translatedStatus) ?  Status : _translatedStatus; }
            set { _translatedStatus = value; }
        }

        public string Comments { get; set; }

        /// <summary>
        /// The string column holds the timestamp; the LastUpdated DateTime property below is marked
        /// Ignore and only converts to and from this column.
        /// </summary>
        [NotNull, ColumnAttribute("LastUpdated")]
        public string LastUpdated_raw { get; set; }

       

        public static string LastUpdated_PropertyName = "LastUpdated";

        [Ignore]
        public System.DateTime LastUpdated
        {
            get
            {
                if (LastUpdated_raw == null)
                {
                    // A null column is filled with the current time through the setter; the value
                    // returned here keeps full precision, while later reads are parsed back at
                    // millisecond precision.
                    return LastUpdated = System.DateTime.Now;
                }
                return System.DateTime.Parse(this.LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                var ignore = SetProperty(this.LastUpdated_raw, IncidentLog.LastUpdated_ConvertToString(value), val => this.LastUpdated_raw = val, "LastUpdated");
            }
        }

        public  static string LastUpdated_ConvertToString(System.DateTime date)
        {
            // Uses a 24-hour clock, millisecond digits and the invariant culture, so the Parse in
            // the getter reads the text back the same way on any device locale.
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
