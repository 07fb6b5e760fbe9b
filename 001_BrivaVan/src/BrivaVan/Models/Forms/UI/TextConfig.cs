namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer length limits of a text question (TextField).
    /// </summary>
    public class TextConfig
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }
}
