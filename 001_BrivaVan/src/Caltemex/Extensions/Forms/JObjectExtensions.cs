/*
 * Reads the schemaversion and fieldtype string properties of a JObject, giving an empty string
 * when the property is missing or null.
 */
using Newtonsoft.Json.Linq;

namespace Caltemex.Extensions.Forms
{
    public static class JObjectExtensions
    {
        public static string GetFormsSchemaVersion(this JObject obj)
        {
            string schemaVersion = obj["schemaversion"]?.Value<string>() ?? "";

            return schemaVersion;
        }

        public static string GetFieldType(this JObject obj)
        {
            string fieldType = obj["fieldtype"]?.Value<string>() ?? "";

            return fieldType;
        }
    }
}
