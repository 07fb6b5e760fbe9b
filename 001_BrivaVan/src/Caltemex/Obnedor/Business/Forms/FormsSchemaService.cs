/*
 * Converts form schemas and form submissions between JSON text and objects whose concrete class
 * depends on the JSON's schemaversion value. To read, a private helper parses the text, reads
 * schemaversion, resolves an instance for that version from the factory and takes its runtime
 * type. DeserializeObject then builds that type using the injected converter, which also resolves
 * the nested field objects. To write, the object goes straight to SerializeObject with the same
 * converter.
 */
using Caltemex.Obnedor.Business.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Caltemex.Obnedor.Business.Forms
{
    public class FormsSchemaService :IFormsSchemaService
    {
        private readonly IFormsSchemaJsonConvertor _formsSchemaJsonConvertor;
        private readonly IFormsSchemaFactory _formsSchemaFactory;

        public FormsSchemaService(IFormsSchemaJsonConvertor formsSchemaJsonConvertor, IFormsSchemaFactory formsSchemaFactory)
        {
            _formsSchemaJsonConvertor = formsSchemaJsonConvertor;
            _formsSchemaFactory = formsSchemaFactory;
        }

        public IFormSchema JsonToFormSchema(string json)
        {
            Type type = GetFormSchemaType(json);
            // The injected convertor must also be a JsonConverter or this cast throws; passing it
            // lets nested IFieldSchema entries resolve to concrete field classes.
            IFormSchema obj = (IFormSchema)JsonConvert.DeserializeObject(json, type, (JsonConverter)_formsSchemaJsonConvertor);

            return obj;
        }

        public string FormSchemaToJson(IFormSchema Form)
        {
            string json = JsonConvert.SerializeObject(Form, (JsonConverter)_formsSchemaJsonConvertor);

            return json;
        }

        public IFormSchemaSubmission JsonToFormSubmission(string json)
        {
            Type type = GetFormSubmissionType(json);
            IFormSchemaSubmission obj = (IFormSchemaSubmission)JsonConvert.DeserializeObject(json, type, (JsonConverter)_formsSchemaJsonConvertor);

            return obj;
        }

        public string FormSubmissionToJson(IFormSchemaSubmission Form)
        {
            string json = JsonConvert.SerializeObject(Form, (JsonConverter)_formsSchemaJsonConvertor);

            return json;
        }

        private Type GetFormSchemaType(string json)
        {
            var jObject = JObject.Parse(json);
            string schemaversion = jObject.SelectToken("schemaversion").Value<string>();

            // The resolved instance is used only for its type; for example, schemaversion 1.0.0
            // gives FormSchema, which is registered under that key.
            return _formsSchemaFactory.GetInstance<IFormSchema>(schemaversion).GetType();
        }

        private Type GetFormSubmissionType(string json)
        {
            var jObject = JObject.Parse(json);
            string schemaversion = jObject.SelectToken("schemaversion").Value<string>();

            return _formsSchemaFactory.GetInstance<IFormSchemaSubmission>(schemaversion).GetType();
        }
    }
}
