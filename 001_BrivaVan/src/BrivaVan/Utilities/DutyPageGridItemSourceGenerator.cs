/*
 * Builds the tiles for a duty grid page from several data sources. GetDutyPageGridItems is the
 * entry point: on a duty page it collects a briefing tile, then one summary tile each for tours,
 * audits and ad hoc forms, each only when its source has data. DutyPageGridItems then appends the
 * site's active incident types and sets the icon colours. Tour and audit tiles take their colour
 * from GetLatestScheduleTourColor, based on scheduling windows. The site card, employee and duty
 * ids come from the configuration manager's punch response data, so that data must be present
 * before tiles are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVan.Data;
using static BrivaVan.Data.DataService;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;
using Unity;
using Xamarin.Forms;

namespace BrivaVan.Utilities
{
    public class DutyPageGridItemSourceGenerator : IDutyPageGridItemSourceGenerator
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IDataService _dataService;
        private readonly IFormRetriever _formSchemaRetriever;
        private readonly ITranslator _translator;

        /// <summary>
        /// Unity uses this constructor, which takes the data service from the Xamarin.Forms
        /// DependencyService instead of from the container.
        /// </summary>
        [InjectionConstructor]
        public DutyPageGridItemSourceGenerator(IConfigurationManager configurationManager, IFormRetriever formSchemaRetriever, ITranslator translator)
        {
            _configurationManager = configurationManager;
            _dataService = DependencyService.Resolve<IDataService>();
            _formSchemaRetriever = formSchemaRetriever;
            _translator = translator;
        }

        /// <summary>
        /// Lets the caller supply the data service directly instead of resolving it.
        /// </summary>
        public DutyPageGridItemSourceGenerator(IConfigurationManager configurationManager, IDataService dataService, IFormRetriever formSchemaRetriever, ITranslator translator)
        {
            _configurationManager = configurationManager;
            _dataService = dataService;
            _formSchemaRetriever = formSchemaRetriever;
            _translator = translator;
        }

        /// <summary>
        /// Tiles come out in this order: briefing, tours, audits, forms, then incident types. When
        /// isDutyPage is false, only the incident types are returned, and the same flag is passed
        /// on as the favourites filter.
        /// </summary>
        public List<DutyPageGridItem> GetDutyPageGridItems(int siteId, bool isDutyPage)
        {
            List<DutyPageGridItem> items = new List<DutyPageGridItem>();
            if (isDutyPage)
            {
                var briefingItem = GetBriefingItem(siteId);
                if (briefingItem != null)
                {
                    items.Add(briefingItem);
                }

                AddTourGridItem(items);
                AddAuditGridItem(items);
                AddFormGridItem(items);
            }

            // Icon colours are applied after all tiles are collected, so only tour and audit tiles
            // keep the colour chosen earlier.
            return DutyPageGridItems(_configurationManager.Config.ThemeColours.BackgroundContrast, siteId, isDutyPage, items);
        }

        private void AddAuditGridItem(IList<DutyPageGridItem> items)
        {
            // The final true asks GetAvailableTours for audits, and the tour tile makes the same
            // call with false. int.Parse throws if SiteCardId or DutyId is not a whole number.
            var availableAudits = _dataService.GetAvailableTours(int.Parse(_configurationManager.PunchResponseData.SiteCardId), _configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), true);
            if (availableAudits != null && availableAudits.Any())
            {
                // The badge count is the number of entries with IsInProgress equal to 1.
                var inProgressAuditCount = availableAudits.Count(n => n.IsInProgress == 1);
                var latestScheduleAuditColor = GetLatestScheduleTourColor(availableAudits);
                var auditItem = new DutyPageGridItem()
                {
                    ExistingIncidentsCount = inProgressAuditCount,
                    DataItems = availableAudits.OfType<object>().ToList(),
                    Icon = "icon-signup",
                    Name = _translator.GetValue("Audits"),
                    GridItemIconColour = latestScheduleAuditColor,
                    BackgroundVisible = true,
                    GridItemColour = "#00FFFFFF",
                    Type = ServiceType.Audit
                };
                items.Add(auditItem);
            }
        }

        private void AddFormGridItem(IList<DutyPageGridItem> items)
        {
            var availableForms = _formSchemaRetriever.GetFormItems(_configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), FormTypeQuery.AdhocFormQuery);

            // Unlike the tour and audit tiles, the form tile gets no tile colour here, and its
            // icon colour is set later in DutyPageGridItems.
            if (availableForms.Any())
            {
                // ExistingIncidentsCount counts forms whose status lies strictly between
                // NotStarted and Completed, so it depends on the order of the enum values.
                var formItem = new DutyPageGridItem()
                {
                    DataItems = availableForms.OfType<object>().ToList(),
                    Type = ServiceType.Form,
                    ExistingIncidentsCount = availableForms.Count(form => form.Status < FormState.Completed && form.Status > FormState.NotStarted),
                    Icon = "icon-stack-list",
                    Name = _translator.GetValue("Forms")
                };
                items.Add(formItem);
            }
        }

        private List<DutyPageGridItem> DutyPageGridItems(string iconColor, int siteId, bool isFavoriteOnly, List<DutyPageGridItem> items)
        {
            // Incident type tiles are appended to the list that was passed in, after any tiles
            // built earlier.
            var dutyPageItems = _dataService.GetActiveIncidentTypes(siteId, isFavoriteOnly);
            items.AddRange(dutyPageItems);
            // Select changes each tile in place and ToList copies the references, so the returned
            // list holds the same objects the caller built.
            items = items.Select(c =>
            {
                // Every tile other than tours and audits gets iconColor in place of any colour set
                // earlier.
                if (c.Type != ServiceType.Tour && c.Type != ServiceType.Audit)
                {
                    c.GridItemIconColour = iconColor;
                }

                return c;
            }).ToList();
            return items;
        }

        private DutyPageGridItem GetBriefingItem(int siteId)
        {
            // The briefing is fetched only to test whether one exists; none of its contents go
            // onto the tile.
            if (_dataService.GetBriefing(siteId) != null)
            {
                var briefingItem = new DutyPageGridItem()
                {
                    ExistingIncidentsCount = 0,
                    Icon = "icon-clipboard2",
                    Name = "Briefing",
                    BackgroundVisible = true,
                    GridItemColour = "#00FFFFFF",
                    Type = ServiceType.Briefing
                };
                return briefingItem;
            }

            return null;
        }

        private void AddTourGridItem(IList<DutyPageGridItem> items)
        {
            var availableTours = _dataService.GetAvailableTours(int.Parse(_configurationManager.PunchResponseData.SiteCardId), _configurationManager.PunchResponseData.EmployeeId, int.Parse(_configurationManager.PunchResponseData.DutyId), false);
            if (availableTours != null && availableTours.Any())
            {
                var inProgressToursCount = availableTours.Count(n => n.IsInProgress == 1);
                var latestScheduleTourColor = GetLatestScheduleTourColor(availableTours);
                var tourItem = new DutyPageGridItem()
                {
                    ExistingIncidentsCount = inProgressToursCount,
                    DataItems = availableTours.OfType<object>().ToList(),
                    Icon = "icon-steps",
                    Name = _translator.GetValue("Tours"),
                    GridItemIconColour = latestScheduleTourColor,
                    BackgroundVisible = true,
                    GridItemColour = "#00FFFFFF",
                    Type = ServiceType.Tour
                };
                items.Add(tourItem);
            }
        }

        /// <summary>
        /// Only tours with StateId 0 and Scheduling set count. A missed window (DueTime up to
        /// PostTime) gives "#F51111" and wins over an in-progress window (PreTime up to DueTime),
        /// which gives "#FFCE00". Otherwise the theme's contrast colour is used. Example: at
        /// exactly DueTime both windows match, so the result is "#F51111". Tour times are compared
        /// against DateTime.UtcNow, which each test reads separately.
        /// </summary>
        private string GetLatestScheduleTourColor(IList<Models.Sync.Tour> availableTours)
        {
            bool hasLatestScheduleTour = false;
            var tourInProgress = availableTours.Where(tour => tour.StateId == 0 && tour.Scheduling && tour.PreTime <= DateTime.UtcNow && DateTime.UtcNow <= tour.DueTime).ToList();
            var tourMissed = availableTours.Where(tour => tour.StateId == 0 && tour.Scheduling && tour.DueTime <= DateTime.UtcNow && DateTime.UtcNow < tour.PostTime).ToList();

            if (tourInProgress.Any())
            {
                hasLatestScheduleTour = true;
            }

            if (tourMissed.Any())
            {
                return "#F51111";
            }
            else if (hasLatestScheduleTour)
            {
                return "#FFCE00";
            }
            return _configurationManager.Config.ThemeColours.BackgroundContrast;
        }
    }
}
