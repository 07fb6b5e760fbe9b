using SQLite;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A failure or skipped reason offered for a checkpoint: a row of
    /// ServiceDelivery_FailureReasons, with Reason in the current language when a translation
    /// exists. Comments true means a comment must be given with it.
    /// </summary>
    [Table("ServiceDelivery_FailureReasons")]
    public class TourLocationFailureReasons : ServiceDelivery_FailureReasons
    {
    }
}
