namespace BrivaVan.Settings
{
    /// <summary>
    /// Buttons the home screen may show; BrivaVanConfig.HomeScreenMenu lists the ones shown, by
    /// value or by name.
    /// </summary>
    public enum HomeScreenMenuItem
    {
        BookOn = 0,
        CheckCall = 1,
        ManualBookOff = 2,
        Sos = 3,
        Portal = 4,
        Voicemail = 5
    }
}
