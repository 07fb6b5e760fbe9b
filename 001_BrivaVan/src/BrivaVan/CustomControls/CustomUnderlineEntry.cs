namespace BrivaVan.CustomControls
{
    /// <summary>
    /// CustomEntry styled by "UnderlineEntryStyle".
    /// </summary>
    public class CustomUnderlineEntry : CustomEntry
    {
        public CustomUnderlineEntry()
        {
            SetDynamicResource(StyleProperty, "UnderlineEntryStyle");
        }
    }
}
