/*
 * Declares creation of schema objects by schema version, either generically or for a field given
 * its type string.
 */
using Caltemex.Obnedor.DomainObject.FormsSchema;

public interface IFormsSchemaFactory
{
    T GetInstance<T>(string schemaVersion);
    IFieldSchema GetFieldInstance(string fieldType, string schemaVersion);
}
