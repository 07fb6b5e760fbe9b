/*
 * Maps rows of one SQLite table that tie a SiteId and ProfileId to an EffectiveDate, a UserId and
 * a LastUpdated time. Both times are stored as invariant-culture text in the pattern yyyy-MM-dd
 * HH:mm:ss.fff. Ignore-marked DateTime properties expose them, parsing on read and formatting
 * through the matching static converter on write. The int properties and DateTime views go through
 * the inherited SetProperty, and the constructor clears the inherited NotifyIfPropertiesChange
 * flag.
 */
using System;
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_SiteCards_ServiceProfiles")]
    public class ServiceDelivery_SiteCards_ServiceProfiles : BaseModel
    {
        public ServiceDelivery_SiteCards_ServiceProfiles() {
            NotifyIfPropertiesChange = false;
        }


        int Id_private;
        public static string Id_PropertyName = "Id";
        [PrimaryKey, NotNull, AutoIncrement, Column("Id")]
        public int Id { get { return Id_private; } set { SetProperty(Id_private, value, value_ => Id_private = value_, Id_PropertyName); } }


        int SiteId_private;
        public static string SiteId_PropertyName = "SiteId";
        [NotNull, Column("SiteId")]
        public int SiteId { get { return SiteId_private; } set { SetProperty(SiteId_private, value, value_ => SiteId_private = value_, SiteId_PropertyName); } }


        int ProfileId_private;
        public static string ProfileId_PropertyName = "ProfileId";
        [NotNull, Column("ProfileId")]
        public int ProfileId { get { return ProfileId_private; } set { SetProperty(ProfileId_private, value, value_ => ProfileId_private = value_, ProfileId_PropertyName); } }
        
        /// <summary>
        /// Only this string is persisted and it carries no time zone, so a Utc or Local value reads
        /// back with DateTimeKind Unspecified.
        /// </summary>
        [Column("EffectiveDate"), NotNull]
        public string EffectiveDate_raw { get; set; }
        public static string EffectiveDate_PropertyName = "EffectiveDate";
        [Ignore]
        public DateTime EffectiveDate {
            // With no stored text, the current local time is assigned through the setter and
            // returned at full precision, while the formatted string keeps only milliseconds, so a
            // later parse of it can differ in sub-millisecond ticks. Stored text that does not
            // parse makes DateTime.Parse throw FormatException.
            get { return EffectiveDate_raw == null ? (EffectiveDate = DateTime.Now) : DateTime.Parse(EffectiveDate_raw, System.Globalization.CultureInfo.InvariantCulture);  }
            set { SetProperty(EffectiveDate_raw, EffectiveDate_ConvertToString(value), value_ => EffectiveDate_raw = value_, EffectiveDate_PropertyName); }
        }
        /// <summary>
        /// Fixed-width, zero-padded fields ordered from year down to milliseconds make these
        /// strings sort in the same order as the times they hold.
        /// </summary>
        public static string EffectiveDate_ConvertToString(DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }
        int UserId_private;
        public static string UserId_PropertyName = "UserId";
        [NotNull, Column("UserId")]
        public int UserId { get { return UserId_private; } set { SetProperty(UserId_private, value, value_ => UserId_private = value_, UserId_PropertyName); } }

        [Column("LastUpdated"), NotNull]
        public string LastUpdated_raw { get; set; }
        public static string LastUpdated_PropertyName = "LastUpdated";
        [Ignore]
        public DateTime LastUpdated {
            get { return LastUpdated_raw == null ? (LastUpdated = DateTime.Now) : DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);  }
            set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), value_ => LastUpdated_raw = value_, LastUpdated_PropertyName); }
        }
        public static string LastUpdated_ConvertToString(DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(SiteId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(ProfileId.ToString());
            // Reading EffectiveDate and LastUpdated goes through their getters, so on a row whose
            // raw strings are null, ToString itself assigns the current time.
            stringBuilder.Append("|");stringBuilder.Append(EffectiveDate_ConvertToString(EffectiveDate));
            stringBuilder.Append("|");stringBuilder.Append(UserId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(LastUpdated_ConvertToString(LastUpdated));
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
