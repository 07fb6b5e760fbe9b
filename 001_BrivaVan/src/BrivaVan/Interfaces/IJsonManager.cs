/*
 * Declares JSON serialization of any object and generic deserialization into T.
 */
namespace BrivaVan.Interfaces
{
    public interface IJsonManager
    {
        string SerializeToJson(object obj);
        T DeserializeFromJson<T>(string jsonObj);
    }
}
