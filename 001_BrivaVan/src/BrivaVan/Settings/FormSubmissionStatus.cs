/*
 * Submission states 0 to 3, with Ready as the default 0.
 */
namespace BrivaVan.Settings
{
    public enum FormSubmissionStatus
    {
        Ready = 0,
        NotifiedGateway = 1,
        Failed = 2,
        Pushed = 3
    }
}
