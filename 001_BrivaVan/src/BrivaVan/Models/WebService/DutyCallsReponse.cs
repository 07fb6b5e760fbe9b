/*
 * Wraps the CallList entries that PunchResponseData carries.
 */
using System.Collections.Generic;

namespace BrivaVan.Models.WebService
{
    public class DutyCallsReponse
    {
        public List<CallList> callList { get; set; }
    }
}
