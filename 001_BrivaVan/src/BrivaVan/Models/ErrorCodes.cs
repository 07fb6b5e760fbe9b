namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail codes of the web service and location checks. AlertService shows the text
    /// "ErrorCode_&lt;value&gt;" for them; 600 to 800 count as app errors, 988 and up as custom.
    /// </summary>
    public enum ErrorCodes
    {
        NoError = 0,
        GpsNotFound = 645,
        GpsIsDisabled = 650,
        GpsTimedOut = 660,
        MockLocation = 665,
        RootDevice = 670,
        NoSasToken = 985,
        NullResponseContent = 986,
        GenericWebServiceError = 998
    }
}
