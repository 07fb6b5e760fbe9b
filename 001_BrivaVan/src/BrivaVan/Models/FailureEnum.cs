namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail codes of a sign-in: 120 is the network time-out the back end reports, 989
    /// an unexpected failure of the app.
    /// </summary>
    public enum FailureEnum
    {
        Success = 0,
        NetworkTimeoutFailure = 120,
        GenericFailure = 989
    }
}
