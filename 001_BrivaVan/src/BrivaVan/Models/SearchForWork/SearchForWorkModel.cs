/*
 * Holds a start date, a finish date and a list of work summaries.
 */
using System;
using System.Collections.Generic;

namespace BrivaVan.Models.SearchForWork
{
    public class SearchForWorkModel
    {
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
        public List<WorkSummary> WorkSummaries { get; set; }
    }
}
