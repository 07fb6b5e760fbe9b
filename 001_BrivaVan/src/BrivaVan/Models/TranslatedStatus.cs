/*
 * Adds a TranslatedName column to ServiceDelivery_Status, plus TranslatedStatusName, which prefers
 * the translation. It falls back to the inherited Name when the translation is null, empty or only
 * whitespace.
 */
using SQLite;

namespace BrivaVan.Models
{
    public class TranslatedStatus : ServiceDelivery_Status
    {
        public TranslatedStatus() { }

        private string TranslatedName_private;

        [ColumnAttribute("TranslatedName")]
        public string TranslatedName
        {
            get
            {
                return this.TranslatedName_private;
            }
            set
            {
                var ignore = SetProperty(this.TranslatedName_private, value, val => this.TranslatedName_private = val, TranslatedName_PropertyName);
            }
        }


        /// <summary>
        /// Read-only and computed on each read; for example, a null TranslatedName returns Name.
        /// </summary>
        public string TranslatedStatusName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(TranslatedName))
                {
                    return TranslatedName;
                }

                return Name;
            }
        }

        public static string TranslatedName_PropertyName = "TranslatedName";
    }
}
