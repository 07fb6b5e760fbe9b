/*
 * Pairs a field id with its answer, which is held as an untyped object.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema
{
    public interface IFieldSchemaSubmission
    {
        int FieldId { get; set; }
        object Value { get; set; }
    }
}
