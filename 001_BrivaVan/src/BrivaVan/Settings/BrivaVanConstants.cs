namespace BrivaVan.Settings
{
    /// <summary>
    /// Ids of rows of synced constant tables.
    /// </summary>
    public static class BrivaVanConstants
    {
        /// <summary>
        /// Ids of ServiceDelivery_StatusConstants rows, compared with a status's StatusConstantId.
        /// </summary>
        public enum ServiceStatus
        {
            Closed = 2,
            Note = 3
        }
    }
}
