/*
 * Registers each 1.0.0 schema class in the container under a name key so FormsSchemaFactory can
 * resolve it. Form and submission classes use the bare version 1.0.0. Field classes use their
 * fieldtype joined to the version with an underscore, which matches the key that GetFieldInstance
 * builds.
 */
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using BrivaVan.Interfaces;
using Caltemex.Obnedor.DomainObject.FormsSchema;

public class FormsSchemaServiceRegistry
{
    public FormsSchemaServiceRegistry(ICommonContainer commonContainer)
    {
        commonContainer.Register<IFormSchemaSubmission, FormSchemaSubmission>("1.0.0");
        commonContainer.Register<IFormSchema, FormSchema>("1.0.0");
        // Each field key's prefix must equal that class's FieldType override, because the
        // converter reads fieldtype from the JSON to build the lookup key.
        commonContainer.Register<IFieldSchema, BoolField>("bool_1.0.0");
        commonContainer.Register<IFieldSchema, DateField>("date_1.0.0");
        commonContainer.Register<IFieldSchema, Dec2Field>("dec2_1.0.0");
        commonContainer.Register<IFieldSchema, EmailField>("email_1.0.0");
        commonContainer.Register<IFieldSchema, IntField>("int_1.0.0");
        commonContainer.Register<IFieldSchema, PickField>("pick_1.0.0");
        commonContainer.Register<IFieldSchema, PostcodeField>("postcode_1.0.0");
        commonContainer.Register<IFieldSchema, RatingField>("rating_1.0.0");
        commonContainer.Register<IFieldSchema, SelectionListField>("selection_1.0.0");
        commonContainer.Register<IFieldSchema, SignatureField>("sig_1.0.0");
        commonContainer.Register<IFieldSchema, TelephoneField>("telephone_1.0.0");
        commonContainer.Register<IFieldSchema, TemplateField>("template_1.0.0");
        commonContainer.Register<IFieldSchema, TextField>("text_1.0.0");
        commonContainer.Register<IFieldSchema, PhotoField>("photo_1.0.0");
    }
}
