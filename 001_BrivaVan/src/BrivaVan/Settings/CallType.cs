namespace BrivaVan.Settings
{
    public enum CallType
    {
        /// <summary>
        /// The values are not contiguous. In and Out are the book on and book off calls of a duty's
        /// call list under the names IsStillOnDuty reads them by.
        /// </summary>
        BookOn = 1,
        CheckCall = 2,
        BookOff = 3,
        OnSite = 5,
        OffSite = 6,
        Unknown = 9,
        Break = 4,
        In = BookOn,
        Out = BookOff
    }
}
