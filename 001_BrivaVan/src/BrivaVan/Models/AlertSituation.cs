namespace BrivaVan.Models
{
    /// <summary>
    /// Codes for IAlertService.DisplayAlertForCode on sign-in and registration; the same codes the
    /// location manager registration page shows.
    /// </summary>
    public enum AlertSituation
    {
        InvalidObneDorCodePasswordUsernameCombo = 607,
        PasswordNotCorrectionMessage = 621,
        InsufficientRights = 640,
        RegistrationDataSaveFailed = 655
    }
}
