/*
 * Adds a TranslatedTitle column to ServiceDelivery_IncidentTypes, plus an IncidentTitle that
 * prefers the translation. It falls back to the inherited Name when the translation is null, empty
 * or only whitespace.
 */
using SQLite;
using BrivaVan.Models;

namespace BrivaVan.Models
{
    public class TranslatedIncidentTypes : ServiceDelivery_IncidentTypes
    {
        public TranslatedIncidentTypes() { }

        private string TranslatedTitle_private;

        [ColumnAttribute("TranslatedTitle")]
        public string TranslatedTitle
        {
            get
            {
                return this.TranslatedTitle_private;
            }
            set
            {
                var ignore = SetProperty(this.TranslatedTitle_private, value, val => this.TranslatedTitle_private = val, TranslatedTitle_PropertyName);
            }
        }


        /// <summary>
        /// For example, a TranslatedTitle of "  " returns Name. This property is read-only and
        /// raises no notification of its own.
        /// </summary>
        public string IncidentTitle
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(TranslatedTitle))
                {
                    return TranslatedTitle;
                }

                return Name;
            }
        }

        public static string TranslatedTitle_PropertyName = "TranslatedTitle";
    }
}
