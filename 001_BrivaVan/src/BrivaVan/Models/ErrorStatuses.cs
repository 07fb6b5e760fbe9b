namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail codes of the tour save and of device registration. TooLateToRegister is
    /// below 1, so it comes with a result that is not an error.
    /// </summary>
    public enum ErrorStatuses
    {
        TooLateToRegister = -1,
        Ok = 0,
        UnexpectedError = 996
    }
}
