using System;
using BrivaVan.Interfaces;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    /// <summary>
    /// Sets the timing a tour list shows for a tour, in the colours of the check call button
    /// (CheckCallUiService). The lists call it again every second.
    /// </summary>
    public class ScheduleTourTimerUiService : IScheduleTourTimerUiService
    {
        private readonly IConfigurationManager _configurationManager;

        public ScheduleTourTimerUiService(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// A tour without a schedule, or already started, can be opened at any time. A scheduled
        /// tour not yet started can be started from its pre time to its post time (UTC): on time
        /// and green until the due time, late and orange-red after it. Before the pre time it
        /// cannot be started yet and has no timer colour.
        /// </summary>
        public void SetScheduleTourTimer(Tour tour)
        {
            var scheduleTourInfo = tour.ScheduleTourInfo;
            var now = DateTime.UtcNow;
            if (!tour.Scheduling || tour.StateId != 0)
            {
                scheduleTourInfo.TourCanBeStarted = true;
                scheduleTourInfo.IsOnTime = true;
                scheduleTourInfo.TimerColor = Constants.TRANSPARENT;
                scheduleTourInfo.TextColor = _configurationManager.Config.ThemeColours.Main;
            }
            else if (now < tour.PreTime)
            {
                scheduleTourInfo.TourCanBeStarted = false;
                scheduleTourInfo.IsOnTime = true;
                scheduleTourInfo.TimerColor = Constants.TRANSPARENT;
                scheduleTourInfo.TextColor = _configurationManager.Config.ThemeColours.Main;
            }
            else if (now <= tour.DueTime)
            {
                scheduleTourInfo.TourCanBeStarted = true;
                scheduleTourInfo.IsOnTime = true;
                scheduleTourInfo.TimerColor = Constants.COLOUR_GREEN;
                scheduleTourInfo.TextColor = _configurationManager.Config.ThemeColours.Main;
            }
            else
            {
                scheduleTourInfo.TourCanBeStarted = now <= tour.PostTime;
                scheduleTourInfo.IsOnTime = false;
                scheduleTourInfo.TimerColor = Constants.COLOUR_ORANGE_RED;
                scheduleTourInfo.TextColor = Constants.COLOUR_WHITE;
            }
        }
    }
}
