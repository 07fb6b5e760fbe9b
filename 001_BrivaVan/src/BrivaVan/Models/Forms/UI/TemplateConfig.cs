namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The picture of a template question (TemplateField), as base64, which the answer is drawn on.
    /// </summary>
    public class TemplateConfig
    {
        public string Base64Image { get; set; }
    }
}
