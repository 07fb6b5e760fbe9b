/*
 * Checks the schema service on its own, outside the app: JSON of schema version 1.0.0 becomes
 * typed form classes and goes back to JSON. NewService wires a schema factory over a fresh Unity
 * container and gives it to both the converter and the service, so the version and field-type
 * lookups run through that container.
 */
using System.Linq;
using BrivaVan.Wrapper;
using Caltemex.Obnedor.Business.Forms;
using Caltemex.Obnedor.Business.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using Unity;
using Xunit;

namespace BrivaVan.Tests
{
    public class FormsSchemaTests
    {
        const string Schema = @"{ ""schemaversion"": ""1.0.0"", ""title"": ""Patrol check"", ""formid"": 7,
            ""sections"": [ { ""sectionid"": 1, ""title"": ""Main"" } ],
            ""fields"": [
                { ""fieldtype"": ""int"", ""fieldid"": 1, ""question"": ""People on site"", ""min"": 1, ""max"": 10 },
                { ""fieldtype"": ""sig"", ""fieldid"": 2, ""question"": ""Sign here"" },
                { ""fieldtype"": ""text"", ""fieldid"": 3, ""question"": ""Notes"" } ] }";

        static FormsSchemaService NewService()
        {
            // Each call builds a new factory and container, so the round trip below uses two
            // separate services.
            var factory = new FormsSchemaFactory(new CommonContainer(new UnityContainer()));
            return new FormsSchemaService(new FormsSchemaJsonConvertor(factory), factory);
        }

        [Fact]
        public void Schema_json_gives_the_version_classes_and_goes_back_to_json()
        {
            var form = (FormSchema)NewService().JsonToFormSchema(Schema);

            Assert.Equal("Patrol check", form.Title);
            Assert.Collection(form.Fields,
                f => Assert.Equal(10, Assert.IsType<IntField>(f).MaxInteger),
                f => Assert.IsType<SignatureField>(f),
                f => Assert.IsType<TextField>(f));

            // Writing the classes out and reading them in again keeps the field ids 1, 2 and 3.
            var again = (FormSchema)NewService().JsonToFormSchema(NewService().FormSchemaToJson(form));
            Assert.Equal(new[] { 1, 2, 3 }, again.Fields.Select(f => f.Id));
        }

        [Fact]
        public void Unknown_version_or_field_type_is_refused()
        {
            // An unregistered version fails as Unity's ResolutionFailedException, while an unknown
            // field type only has to throw something.
            Assert.ThrowsAny<ResolutionFailedException>(() => NewService().JsonToFormSchema(Schema.Replace("1.0.0", "2.0.0")));
            Assert.ThrowsAny<System.Exception>(() => NewService().JsonToFormSchema(Schema.Replace("\"sig\"", "\"video\"")));
        }
    }
}
