/*
 * Three parameterless calls that set resources, language and language-specific text.
 */
namespace BrivaVan.Interfaces
{
    public interface IResourceDictionaryCreator
    {
        void SetResourceDictionary();
        void SetLanguage();
        void AddLanguageSpecificTextToResourceDictionary();
    }
}
