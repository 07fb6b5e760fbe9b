namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail codes of the manager app's pending operations. Plain ints, as
    /// OperationDetail takes them.
    /// </summary>
    public static class OperationOutcomeType
    {
        /// <summary>
        /// Nothing to sync; not an error.
        /// </summary>
        public const int NoDataSyncRequired = OperationDetailStatus.Success;
    }
}
