namespace BrivaVan.Settings
{
    public enum CallType
    {
        /// <summary>
        /// The values are not contiguous: 4, 7 and 8 are unused.
        /// </summary>
        BookOn = 1,
        CheckCall = 2,
        BookOff = 3,
        OnSite = 5,
        OffSite = 6,
        Unknown = 9
    }
}
