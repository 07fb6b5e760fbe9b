/*
 * Maps rows of one SQLite table holding a required ServiceProfilesEffectiveDatesId and
 * IncidentTypeId plus an optional DisplayOrder. Each setter passes the inherited SetProperty the
 * current value, the new value, a storing lambda and the property's static name. The constructor
 * clears the inherited NotifyIfPropertiesChange flag, and ToString renders the fields as one
 * pipe-delimited line.
 */
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents")]
    public class ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents : BaseModel
    {
        public ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents() {
            NotifyIfPropertiesChange = false;
        }


        int Id_private;
        public static string Id_PropertyName = "Id";
        [PrimaryKey, NotNull, AutoIncrement, Column("Id")]
        public int Id { get { return Id_private; } set { SetProperty(Id_private, value, value_ => Id_private = value_, Id_PropertyName); } }


        int ServiceProfilesEffectiveDatesId_private;
        public static string ServiceProfilesEffectiveDatesId_PropertyName = "ServiceProfilesEffectiveDatesId";
        [NotNull, Column("ServiceProfilesEffectiveDatesId")]
        public int ServiceProfilesEffectiveDatesId { get { return ServiceProfilesEffectiveDatesId_private; } set { SetProperty(ServiceProfilesEffectiveDatesId_private, value, value_ => ServiceProfilesEffectiveDatesId_private = value_, ServiceProfilesEffectiveDatesId_PropertyName); } }


        int IncidentTypeId_private;
        public static string IncidentTypeId_PropertyName = "IncidentTypeId";
        [NotNull, Column("IncidentTypeId")]
        public int IncidentTypeId { get { return IncidentTypeId_private; } set { SetProperty(IncidentTypeId_private, value, value_ => IncidentTypeId_private = value_, IncidentTypeId_PropertyName); } }
        
        /// <summary>
        /// Nullable because the column has no NotNull attribute, so a null here maps to SQL NULL
        /// rather than 0.
        /// </summary>
        int? DisplayOrder_private;
        public static string DisplayOrder_PropertyName = "DisplayOrder";
        [Column("DisplayOrder")]
        public int? DisplayOrder { get { return DisplayOrder_private; } set { SetProperty(DisplayOrder_private, value, value_ => DisplayOrder_private = value_, DisplayOrder_PropertyName); } }


        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(ServiceProfilesEffectiveDatesId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(IncidentTypeId.ToString());
            // A missing DisplayOrder leaves its segment empty, so Id 7 with ids 3 and 12 and no
            // order gives "7|3|12||"; the trailing pipe is always written.
            stringBuilder.Append("|");if (DisplayOrder.HasValue) { stringBuilder.Append(DisplayOrder.ToString()); }
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
