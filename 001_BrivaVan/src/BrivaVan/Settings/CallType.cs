namespace BrivaVan.Settings
{
    public enum CallType
    {
        /// <summary>
        /// The values are not contiguous. In is a clock-in call, which a duty's list of book on,
        /// check and book off calls does not hold; Out is the book off call IsStillOnDuty reads.
        /// </summary>
        BookOn = 1,
        CheckCall = 2,
        BookOff = 3,
        OnSite = 5,
        OffSite = 6,
        Unknown = 9,
        Break = 4,
        In = 7,
        Out = BookOff
    }
}
