/*
 * Holds an employee's portal access: one yes/no for any access and seven per-area access values.
 * The area values are read from JSON as enum names, and ToString writes them back out as one
 * pipe-separated text of numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrivaVan.Models.Config
{
    public class PortalSecurityEntity
    {
        public bool EmployeeHasPortalAccess { get; set; }

        /// <summary>
        /// Each area uses StringEnumConverter, so in JSON these values appear as member names, not
        /// numbers.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DetailsAccessFlags DetailsAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]        
        public DiaryAccessFlags DiaryAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ReportsAccessFlags ReportsAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public DocumentAccessFlags DocumentAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public MessageAccessFlags MessageAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public HolidayAccessFlags HolidayAccessFlags { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public NewsAndAnnouncementAccessFlags NewsAndAnnouncementAccessFlags { get; set; }

        /// <summary>
        /// Unlike the JSON form, each area is cast to int, so the output holds numbers, not names.
        /// An entity with every value at its default prints EmployeeHasPortalAccess:False followed
        /// by each area with 0.
        /// </summary>
        public override string ToString()
        {
            var entity = $"EmployeeHasPortalAccess:{EmployeeHasPortalAccess}";
            entity += $"|DetailsAccessFlags:{(int)DetailsAccessFlags}";
            entity += $"|DiaryAccessFlags:{(int)DiaryAccessFlags}";
            entity += $"|ReportsAccessFlags:{(int)ReportsAccessFlags}";
            entity += $"|DocumentAccessFlags:{(int)DocumentAccessFlags}";
            entity += $"|MessageAccessFlags:{(int)MessageAccessFlags}";
            entity += $"|HolidayAccessFlags:{(int)HolidayAccessFlags}";
            entity += $"|NewsAndAnnouncementAccessFlags:{(int)NewsAndAnnouncementAccessFlags}";

            return entity;
        }
    }
}
