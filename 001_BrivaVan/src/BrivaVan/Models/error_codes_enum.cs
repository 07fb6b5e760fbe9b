namespace BrivaVan.Models
{
    /// <summary>
    /// Codes of the tour page; the audit page uses the same ones.
    /// </summary>
    public enum error_codes_enum
    {
        GPS_ERROR = AlertMessageCode.LocationInfoNotAvailable,
        EXCEPTION_DURING_SAVE_TOUR_LOCATION_WORKFLOW = 988
    }
}
