namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer limits of a number question (IntField).
    /// </summary>
    public class IntConfig
    {
        public int MinInteger { get; set; }
        public int MaxInteger { get; set; }
    }
}
