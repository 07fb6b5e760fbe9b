/*
 * Resolves schema objects from the shared container by a string key, and registers the known 1.0.0
 * types as soon as the factory is built.
 */
using Caltemex.Obnedor.DomainObject.FormsSchema;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0;
using BrivaVan.Interfaces;

namespace Caltemex.Obnedor.Business.FormsSchema
{
    public class FormsSchemaFactory : IFormsSchemaFactory
    {
        private ICommonContainer _commonContainer;
        public FormsSchemaFactory(ICommonContainer commonContainer)
        {
            _commonContainer = commonContainer;
            new FormsSchemaServiceRegistry(_commonContainer);
        }

        public IFieldSchema GetFieldInstance(string fieldType, string schemaVersion)
        {
            // Field keys join the field type and the version, so text and 1.0.0 give text_1.0.0.
            return GetInstance<IFieldSchema>($"{fieldType}_{schemaVersion}");
        }

        public T GetInstance<T>(string schemaVersion)
        {
            return _commonContainer.Resolve<T>(schemaVersion);
        }

    }
}
