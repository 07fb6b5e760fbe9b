namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer limits of a two-place number question (Dec2Field).
    /// </summary>
    public class DecimalConfig
    {
        public double MinDouble { get; set; }
        public double MaxDouble { get; set; }
    }
}
