/*
 * Shapes a daily occurrence book reply: the duty, site and pay level plus their entries, wrapped
 * with the web service Response.
 */
using System.Collections.Generic;

namespace BrivaVan.Models.Briefing
{
    public class DailyOccurrenceBookData
    {
        public int DutyId { get; set; }
        public int SiteId { get; set; }
        public int? PayLevelId { get; set; }
        public List<DailyOccurrence> DailyOccurrences { get; set; }
    }

    public class DailyOccurrenceBookResponseModel : Interfaces.IResponse
    {
        public Models.WebService.Response Response { get; set; }
        public DailyOccurrenceBookData DailyOccurrenceBook { get; set; }

        /// <summary>
        /// Forwards to the wrapped Response, so if Response is null this call throws.
        /// </summary>
        public OperationDetail GetOperationDetail() => ((Interfaces.IResponse)Response).GetOperationDetail();
    }
}
