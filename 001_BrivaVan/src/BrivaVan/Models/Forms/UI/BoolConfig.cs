namespace BrivaVan.Models.Forms.UI
{
    /// <summary>
    /// The answer limits of a yes/no question (BoolField): it has none.
    /// </summary>
    public class BoolConfig
    {
    }
}
