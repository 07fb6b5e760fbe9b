/*
 * Describes one tile on the duty grid and turns it into a navigation target. It extends
 * TranslatedIncidentTypes, so Id, Icon and the title come from that inheritance chain. It adds
 * count, order, colour and data-item properties whose setters go through SetProperty with a fixed
 * property name. NavigationInfo is rebuilt on each read from Type and, for incidents,
 * ExistingIncidentsCount. It yields a page name plus Prism NavigationParameters, or null for a
 * type it does not handle. For Tour and Audit tiles, DataItems is passed on as the only parameter,
 * so it should be set before the tile is navigated.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prism.Navigation;
using SQLite;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms.Internals;

namespace BrivaVan.Models
{
    public class DutyPageGridItem: TranslatedIncidentTypes
    {
        /// <summary>
        /// Returned by DisplayOrderUI in place of -1; for example DisplayOrder -1 reads as 999,
        /// while DisplayOrder 3 stays 3.
        /// </summary>
        private int notFavourDisplayOrderNumber = 999;
        public DutyPageGridItem()
        {
            // Turns on property-change notification for this model; Engagement_Cultures and
            // ServiceDelivery_Briefing set the same flag to false instead.
            NotifyIfPropertiesChange = true;
        }
        /// <summary>
        /// Both colours start as the same hex value until a caller sets them.
        /// </summary>
        private string _gridItemColour = "#FF4500";
        private string _gridItemIconColour = "#FF4500";

        /// <summary>
        /// Nullable count; a null matches neither the 0 nor the 1 check in NavigationInfo, so it
        /// leads to the incidents list page.
        /// </summary>
        private Nullable<int> ExistingIncidentsCount_private;

        private int _displayOrder;

        private IList<object> _dataItems;

        public static string ExistingIncidentsCount_PropertyName = "ExistingIncidentsCount";

        /// <summary>
        /// Mapped to the ExistingIncidentsCount column, so the count can be filled directly from a
        /// query result.
        /// </summary>
        [ColumnAttribute("ExistingIncidentsCount")]
        public Nullable<int> ExistingIncidentsCount
        {
            get
            {
                return this.ExistingIncidentsCount_private;
            }
            set
            {
                SetProperty(this.ExistingIncidentsCount_private, value, val => this.ExistingIncidentsCount_private = val, ExistingIncidentsCount_PropertyName);
            }
        }

        public static string DisplayOrder_PropertyName = "DisplayOrder";


        [ColumnAttribute("DisplayOrder")]
        public int DisplayOrder
        {
            get
            {
                return this._displayOrder;
            }
            set
            {
                SetProperty(this._displayOrder, value, val => this._displayOrder = val, DisplayOrder_PropertyName);
            }
        }

        //If Display Order is -1 then return not assigned number 
        public int DisplayOrderUI
        {
            get
            {
                if (DisplayOrder == -1)
                {
                    return notFavourDisplayOrderNumber;
                }

                return DisplayOrder;
            }
        }

        public static string GridItemColour_PropertyName = "GridItemColour";

        public string GridItemColour
        {
            get
            {
                return this._gridItemColour;
            }
            set
            {
                SetProperty(this._gridItemColour, value, val => this._gridItemColour = val, GridItemColour_PropertyName);
            }
        }

        /// <summary>
        /// Looks up the font character string for the inherited Icon, then Regex.Unescape turns any
        /// escape sequences in it into real characters for display.
        /// </summary>
        public string IconText => Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter(Icon));

    
        /// <summary>
        /// Unlike the properties around it, this one raises no change notification when set.
        /// </summary>
        public bool BackgroundVisible { get; set; }

        public static string GridItemIconColour_PropertyName = "GridItemIconColour";

        public string GridItemIconColour
        {
            get
            {
                return this._gridItemIconColour;
            }
            set
            {
                SetProperty(this._gridItemIconColour, value, val => this._gridItemIconColour = val, GridItemIconColour_PropertyName);
            }
        }

        public static string DataItems_PropertyName = "DataItems";

        public IList<object> DataItems
        {
            get
            {
                return this._dataItems;
            }
            set
            {
                SetProperty(this._dataItems, value, val => this._dataItems = val, DataItems_PropertyName);
            }
        }

        /// <summary>
        /// Raises no change notification, yet NavigationInfo branches on it, so NavigationInfo is
        /// only current when read after Type is set.
        /// </summary>
        public ServiceType Type { get; set; }

        public NavigationInfo NavigationInfo
        {
            get
            {
                // Incident tiles branch on the count: 0 opens a new report, 1 opens that report,
                // and anything else opens the list; for example a count of 4 leads to
                // IncidentsListPage.
                switch (Type)
                {
                    case ServiceType.Incident:
                        if (ExistingIncidentsCount == 0)
                        {
                            return GetNewIncidentNavigationContext();
                        }

                        if (ExistingIncidentsCount == 1)
                        {
                            return GetSingleIncidentNavigationContext();
                        }

                        // Reached for counts of 2 or more, and also for negative or null counts.
                        return GetListOfIncidentsNavigationContext();

                    case ServiceType.Tour:
                        return GetTourNavigationContext();

                    case ServiceType.Form:
                        return GetFormNavigationContext();

                    case ServiceType.Briefing:
                        return GetBriefingNavigationContext();

                    case ServiceType.Audit:
                        return GetAuditsNavigationContext();
                }

                // Any ServiceType not listed above gives no navigation target.
                return null;
            }
        }

        private NavigationInfo GetBriefingNavigationContext()
        {
            return new NavigationInfo
            {
                PageName = "BriefingPage"
            };
        }

        private NavigationInfo GetNewIncidentNavigationContext()
        {
            var np = new NavigationParameters();
            // IsNewReport is sent only on this path; the existing-incident paths leave it out.
            np.Add("IsNewReport", true);
            np.Add("IncidentTypesId", Id);
            np.Add("incidentCondition", IncidentCondition.New);

            return new NavigationInfo
            {
                PageName = "IncidentReportPage",
                Parameters = np
            };
        }

        private NavigationInfo GetSingleIncidentNavigationContext()
        {
            var np = new NavigationParameters();
            np.Add("IncidentTypesId", Id);
            np.Add("incidentCondition", IncidentCondition.ExistingOne);
            // Only the single-incident path asks the report page to show the incident alert.
            np.Add("ToShowIncidentAlert", true);

            return new NavigationInfo
            {
                PageName = "IncidentReportPage",
                Parameters = np
            };
        }

        private NavigationInfo GetListOfIncidentsNavigationContext()
        {
            var navParams = new NavigationParameters
            {
                {"IncidentTypesId", Id },
                {"incidentCondition",IncidentCondition.Existing }
            };

            return new NavigationInfo
            {
                PageName = "IncidentsListPage",
                Parameters = navParams
            };
        }

        private NavigationInfo GetTourNavigationContext()
        {
            var navParams = new NavigationParameters
            {
                { "ToursListPage",DataItems }
            };

            return new NavigationInfo
            {
                PageName = "ToursListPage",
                Parameters = navParams
            };
        }

        private NavigationInfo GetAuditsNavigationContext()
        {
            var navParams = new NavigationParameters
            {
                { "AuditsListPage",DataItems }
            };

            return new NavigationInfo
            {
                PageName = "AuditsListPage",
                Parameters = navParams
            };
        }

        private NavigationInfo GetFormNavigationContext()
        {
            // No parameters are built here, so Parameters stays null for the form list page.
            return new NavigationInfo
            {
                PageName = "FormListPage"
            };
        }
    }
}
