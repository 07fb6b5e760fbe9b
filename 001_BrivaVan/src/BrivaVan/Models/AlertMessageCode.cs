namespace BrivaVan.Models
{
    /// <summary>
    /// Codes for IAlertService.DisplayAlertForCode.
    /// </summary>
    public enum AlertMessageCode
    {
        /// <summary>
        /// No location fix could be had; the tour location pages show 675 for the same case.
        /// </summary>
        LocationInfoNotAvailable = 675
    }
}
