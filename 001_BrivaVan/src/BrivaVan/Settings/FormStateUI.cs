/*
 * Uses the same names as OrderNumber but is numbered 0 to 2 rather than 1 to 3.
 */
namespace BrivaVan.Settings
{
    public enum FormStateUI
    {
        InProgress = 0,
        Paused = 1,
        NotStarted = 2
    }
}
