/*
 * Declares CanConvert, ReadJson and WriteJson with the same parameter lists as the Json.NET
 * JsonConverter methods.
 */
using System;
using Newtonsoft.Json;

namespace Caltemex.Obnedor.Business.FormsSchema
{
    public interface IFormsSchemaJsonConvertor
    {
        bool CanConvert(Type objectType);
        object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);
        void WriteJson(JsonWriter writer, object value, JsonSerializer serializer);
    }
}
