/*
 * Returns the string value for a string key.
 */
namespace BrivaVan.Interfaces
{
    public interface ITranslator
    {
        string GetValue(string key);
    }
}
