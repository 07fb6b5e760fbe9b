namespace BrivaVan.Models
{
    /// <summary>
    /// OperationDetail codes of the pending operations run when the app starts or resumes. Plain
    /// ints, as OperationDetail takes them.
    /// </summary>
    public static class OperationDetailStatus
    {
        public const int Success = 0;
        public const int OperationCanceled = 991;
        /// <summary>
        /// A table the operation needs does not exist (or another exception): the generic
        /// exception code.
        /// </summary>
        public const int TableDNE = 999;
    }
}
