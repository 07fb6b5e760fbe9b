/*
 * Plain record for one tour location: comments, a nullable visited flag, last-updated text, the
 * location name, a failure reason and a status.
 */
using SQLite;

namespace BrivaVan.Models
{
    public class TourLog
    {
        public string Comments { get; set; }

        public bool? Visited { get; set; }

        public string LastUpdated { get; set; }

        public string LocationName { get; set; }

        public string FailureReason { get; set; }

        public string Status { get; set; }
    }
}
