using System;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A tour or audit as the lists and tour pages show it: one row of a tour definition joined
    /// with its tour for the current duty (when started) and its schedule times. Filled by the
    /// queries of IDataService.
    /// </summary>
    public class Tour
    {
        /// <summary>
        /// Id of the tour (ServiceDelivery_Tour) for this duty.
        /// </summary>
        public Guid Id { get; set; }

        public Guid TourDefinitionId { get; set; }

        public string SiteId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// A TourState value; 0 (not started) until the tour is started.
        /// </summary>
        public int StateId { get; set; }

        /// <summary>
        /// The state the lists group and sort by.
        /// </summary>
        public int StateIdforUI { get; set; }

        /// <summary>
        /// 1 while the tour is started and not completed, else 0.
        /// </summary>
        public int IsInProgress { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool FlexibleTour { get; set; }

        public bool RandomiseTour { get; set; }

        public bool IsTouchAndGoTour { get; set; }

        public int? ExpectedDuration { get; set; }

        /// <summary>
        /// Published form of the tour definition, if it has one.
        /// </summary>
        public Guid? CurrentPublishedId { get; set; }

        /// <summary>
        /// True when the tour runs on a schedule; PreTime, DueTime and PostTime then bound the
        /// time it may be started in.
        /// </summary>
        public bool Scheduling { get; set; }

        public int? ScheduleType { get; set; }

        public DateTime PreTime { get; set; }

        public DateTime DueTime { get; set; }

        public DateTime PostTime { get; set; }

        /// <summary>
        /// Timing shown on screen; set by the lists, not stored.
        /// </summary>
        public ScheduleTourInfo ScheduleTourInfo { get; set; }
    }
}
