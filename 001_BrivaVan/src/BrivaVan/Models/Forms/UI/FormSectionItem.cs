using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;

namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// A section of a form as the form pages group their questions by it: the schema's section,
    /// with its text overlaid by the user's translation.
    /// </summary>
    public class FormSectionItem : Section
    {
    }
}
