/*
 * A Json.NET converter that turns form, field and submission JSON into concrete classes chosen by
 * schema version and field type. CanConvert accepts types that are, or implement, one of four
 * interfaces by name, and caches which interface each class matched. ReadJson looks up that
 * interface name and asks the factory for an instance to populate. The version read from a form or
 * submission is kept on the converter and reused for the fields read after it, so the outer object
 * must be read first.
 */
using Caltemex.Extensions.Forms;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Caltemex.Obnedor.Business.FormsSchema
{
    public class FormsSchemaJsonConvertor : JsonConverter, IFormsSchemaJsonConvertor
    {
        private readonly IFormsSchemaFactory _formsSchemaFactory;
        /// <summary>
        /// Set when an IFormSchema or IFormSchemaSubmission is read and kept until the next one;
        /// fields read before any form see the initial empty value.
        /// </summary>
        private string _formSchemaVersion = string.Empty;
        /// <summary>
        /// Maps each concrete class that CanConvert accepted to the interface name it matched;
        /// ReadJson relies on this entry for non-interface types.
        /// </summary>
        private Dictionary<Type, string> _objectGraph = new Dictionary<Type, string>();

        public FormsSchemaJsonConvertor(IFormsSchemaFactory formsSchemaFactory)
        {
            _formsSchemaFactory = formsSchemaFactory;
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType.IsValueType || objectType.Namespace.Equals("System") || objectType.Namespace.Equals("System.Collections.Generic"))
                return false;

            string[] interfaceTypes = new string[] { "IFormSchemaSubmission", "IFieldSchemaSubmission", "IFormSchema", "IFieldSchema" };
            if (_objectGraph.ContainsKey(objectType))
                return true;

            foreach (string interfaceString in interfaceTypes)
            {
                if (objectType.IsInterface)
                {
                    if (objectType.Name == interfaceString)
                        return true;
                }
                else if (objectType.FindInterfaces(new System.Reflection.TypeFilter(System.Reflection.Module.FilterTypeName.Invoke), interfaceString).Length > 0)
                {
                    _objectGraph.Add(objectType, interfaceString);
                    return true;
                }
            }
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            object target = null;

            string interfaceTypename = objectType.IsInterface ? objectType.Name : _objectGraph[objectType];
            switch (interfaceTypename)
            {
                case "IFormSchemaSubmission":
                    _formSchemaVersion = jObject.SelectToken("schemaversion").Value<string>();
                    target = _formsSchemaFactory.GetInstance<IFormSchemaSubmission>(_formSchemaVersion);
                    break;

                case "IFieldSchemaSubmission":
                    target = _formsSchemaFactory.GetInstance<IFieldSchemaSubmission>(_formSchemaVersion);
                    break;

                case "IFormSchema":
                    _formSchemaVersion = jObject.SelectToken("schemaversion").Value<string>();
                    target = _formsSchemaFactory.GetInstance<IFormSchema>(_formSchemaVersion);
                    break;

                case "IFieldSchema":
                    string fieldtype = jObject.SelectToken("fieldtype").Value<string>();
                    target = _formsSchemaFactory.GetFieldInstance(fieldtype, _formSchemaVersion);
                    break;

                default:
                    return null;
            }

            if (target != null)
            {
                // Populate uses the calling serializer, which carries this converter, so nested
                // interface-typed values are resolved the same way.
                serializer.Populate(jObject.CreateReader(), target);
                return target;
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Builds the JObject without the passed serializer or its converters, writing the
            // value's public properties under their JsonProperty names.
            JObject jObject = JObject.FromObject(value);
            jObject.WriteTo(writer);
        }
    }
}
