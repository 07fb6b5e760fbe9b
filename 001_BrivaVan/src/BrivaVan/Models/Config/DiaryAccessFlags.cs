/*
 * Bit flags whose members are distinct powers of two from 1 to 2^21 and combine with OR; for
 * example, Component | DutyView gives 3.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum DiaryAccessFlags
    {
        Component = 1,
        DutyView = 2,
        DutyViewOverview = 4,
        DutyViewTimes = 8,
        DutyViewBreaks = 16,
        DutyViewPay = 32,
        /// <summary>
        /// These are declared out of numeric order; stored combinations depend on the bit values,
        /// not on the declaration order.
        /// </summary>
        AllowPortalDutyConfirmation = 16384,
        ShowTsInPayTab = 32768,
        SiteCardView = 64,
        SiteCardViewSummary = 128,
        SiteCardViewNotes = 256,
        SiteCardViewMap = 512,
        SiteCardViewDocuments = 1024,
        DiaryEvent = 2048,
        DiaryEventOverview = 4096,
        DiaryEventPay = 8192,
        AvailableToWork = 65536,
        SearchForWork = 131072,
        SearchForEventWork = 262144,
        AllowDutySwap = 524288,
        AllowDutyGiveAway = 1048576,
        SearchForDutyGiveAwayWork = 2097152
    }
}
