/*
 * A photo field; its fieldtype photo forms its registry key photo_1.0.0.
 */
namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    using Caltemex.Obnedor.DomainObject.POCOs.Forms;

    public class PhotoField : FieldBase
    {
        public override string FieldType => "photo";

        public override QuestionType QuestionType => QuestionType.Photo;
    }
}
