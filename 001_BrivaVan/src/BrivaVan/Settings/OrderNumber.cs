/*
 * Casting FormStateUI.Paused (1) to OrderNumber gives InProgress, since the numbering here starts
 * at 1.
 */
namespace BrivaVan.Settings
{
    public enum OrderNumber
    {
        InProgress = 1,
        Paused = 2,
        NotStarted = 3
    }
}
