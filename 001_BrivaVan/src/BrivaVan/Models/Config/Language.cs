/*
 * Pairs a language code with a dictionary of app text values keyed by string.
 */
using System.Collections.Generic;

namespace BrivaVan.Models.Config
{
    public class Language
    {
        public string LanguageCode;
        public Dictionary<string, object> AppText { get; set; }
    }
}
