/*
 * Pairs a display name with a language code; the constructor sets both, and both stay writable
 * afterwards.
 */
namespace BrivaVan.Models
{
    public class LanguageInfo
    {
        public LanguageInfo(string displayName, string code)
        {
            DisplayName = displayName;
            Code = code;
        }

        public string DisplayName { get; set; }

        public string Code { get; set; }
    }
}
