using System;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// An incident as the incident lists show it: a row of ServiceDelivery_Incidents with the
    /// status of its latest log. Filled by the queries of IDataService.
    /// </summary>
    public class Incident
    {
        public Guid Id { get; set; }

        public int IncidentTypeId { get; set; }

        public int? EmployeeId { get; set; }

        public string Title { get; set; }

        public Guid? LocationId { get; set; }

        /// <summary>
        /// Name of the location, shown in the incident list.
        /// </summary>
        public string LocationName { get; set; }

        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Status id of the latest log; the incident list groups by it.
        /// </summary>
        public int Status { get; set; }
    }
}
