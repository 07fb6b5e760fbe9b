using System;

namespace BrivaVan.Models.SearchForWork
{
    /// <summary>
    /// One item of the search-for-work results: a roster shift or an event the employee may
    /// request, or a date header or end marker of the list.
    /// </summary>
    public class WorkSummary
    {
        /// <summary>
        /// Roster shift id or event id, following Type.
        /// </summary>
        public long Id { get; set; }

        public SummaryType Type { get; set; }

        public string Description { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Distance from the employee's location, in the unit of the search; null when unknown.
        /// </summary>
        public double? Distance { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime FinishTime { get; set; }
    }
}
