namespace BrivaVan.Models.Config
{
    /// <summary>
    /// Portal settings that the search for work reads.
    /// </summary>
    public class EmployeePortalSettings
    {
        /// <summary>
        /// Days ahead a search for work may cover; null when the portal does not say (30 is used).
        /// </summary>
        public int? SearchForEventWorkRange { get; set; }
    }
}
