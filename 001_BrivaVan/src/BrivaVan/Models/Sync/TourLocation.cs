using System;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A checkpoint of a tour: a tour definition location joined with its location and with the
    /// latest log of it in this tour. Filled by IDataService.GetSiteLocations(tourId, siteId,
    /// tourDefId).
    /// </summary>
    public class TourLocation
    {
        /// <summary>
        /// Colour of a visited checkpoint; the tour pages count this colour as done.
        /// </summary>
        public const string VisitedColor = "#22B80E";

        /// <summary>
        /// Colour of a checkpoint saved as not visited (with a failure reason).
        /// </summary>
        public const string NotVisitedColor = "#FF4500";

        /// <summary>
        /// Colour of a checkpoint with no log yet.
        /// </summary>
        public const string PendingColor = "#C4C0C0";

        public Guid TourId { get; set; }

        public Guid TourDefinitionId { get; set; }

        public Guid TourDefinitionLocationId { get; set; }

        public Guid? LocationId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Names of the parent locations, e.g. "Site > Building".
        /// </summary>
        public string LocationPath { get; set; }

        /// <summary>
        /// Notes of the location.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Notes of the checkpoint in the tour definition.
        /// </summary>
        public string TourDefinitionLocationNotes { get; set; }

        /// <summary>
        /// When true, TourDefinitionLocationNotes are shown before the checkpoint is saved.
        /// </summary>
        public bool? ForceNotes { get; set; }

        public bool DisableFormQuestions { get; set; }

        /// <summary>
        /// Location type id.
        /// </summary>
        public int? TypeId { get; set; }

        /// <summary>
        /// A TagType value (NFC or QR) cast to int, null when the location has no tag.
        /// </summary>
        public int? TagTypeId { get; set; }

        public string TagCode { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// 1 when the tour is flexible (checkpoints in any order), else 0.
        /// </summary>
        public int IsFlexibleTour { get; set; }

        /// <summary>
        /// Set by the tour pages when the checkpoint may be visited next.
        /// </summary>
        public bool IsAccessible { get; set; }

        /// <summary>
        /// From the latest log: null when not yet saved, true when visited, false when saved as
        /// not visited.
        /// </summary>
        public bool? Visited { get; set; }

        public int? FailureReasonId { get; set; }

        /// <summary>
        /// Comments of the latest log.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Chart colour following Visited.
        /// </summary>
        public string Color => Visited == null ? PendingColor : Visited.Value ? VisitedColor : NotVisitedColor;
    }
}
