using BrivaVan.Interfaces;
using Newtonsoft.Json;

namespace BrivaVan.Services
{
    /// <summary>
    /// JSON handling over Newtonsoft.Json with its default settings.
    /// </summary>
    public class JsonManager : IJsonManager
    {
        public string SerializeToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T DeserializeFromJson<T>(string jsonObj)
        {
            return JsonConvert.DeserializeObject<T>(jsonObj);
        }
    }
}
