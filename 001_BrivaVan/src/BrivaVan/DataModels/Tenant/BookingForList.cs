/*
 * Holds one booking row that GetBookingsForList deserializes from the web API list, which is
 * ordered by StartTime.
 */
using System;

namespace BrivaVan.DataModels.Tenant
{
    public class BookingForList
    {
        public Guid RID { get; set; }
        public string Service { get; set; }
        public string User { get; set; }
        public string Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
