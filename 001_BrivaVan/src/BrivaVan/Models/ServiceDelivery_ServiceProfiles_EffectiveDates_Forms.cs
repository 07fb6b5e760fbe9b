/*
 * Maps rows of one SQLite table through sqlite-net attributes: two required integer ids, an
 * optional Guid stored as a 16-byte blob, and an optional display order. Apart from the raw blob,
 * each setter hands the inherited SetProperty four things: the current value, the new value, a
 * lambda that stores it, and the property's static name. The constructor clears the inherited
 * NotifyIfPropertiesChange flag before any property is set. ToString flattens the row into one
 * pipe-delimited line.
 */
using System;
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_ServiceProfiles_EffectiveDates_Forms")]
    public class ServiceDelivery_ServiceProfiles_EffectiveDates_Forms : BaseModel
    {
        public ServiceDelivery_ServiceProfiles_EffectiveDates_Forms() {
            NotifyIfPropertiesChange = false;
        }


        int Id_private;
        public static string Id_PropertyName = "Id";
        /// <summary>
        /// AutoIncrement leaves the key for SQLite to assign on insert, so a newly built object's
        /// Id stays 0 until then.
        /// </summary>
        [PrimaryKey, NotNull, AutoIncrement, Column("Id")]
        public int Id { get { return Id_private; } set { SetProperty(Id_private, value, value_ => Id_private = value_, Id_PropertyName); } }


        int ServiceProfilesEffectiveDatesId_private;
        public static string ServiceProfilesEffectiveDatesId_PropertyName = "ServiceProfilesEffectiveDatesId";
        [NotNull, Column("ServiceProfilesEffectiveDatesId")]
        public int ServiceProfilesEffectiveDatesId { get { return ServiceProfilesEffectiveDatesId_private; } set { SetProperty(ServiceProfilesEffectiveDatesId_private, value, value_ => ServiceProfilesEffectiveDatesId_private = value_, ServiceProfilesEffectiveDatesId_PropertyName); } }


        int FormId_private;
        public static string FormId_PropertyName = "FormId";
        [NotNull, Column("FormId")]
        public int FormId { get { return FormId_private; } set { SetProperty(FormId_private, value, value_ => FormId_private = value_, FormId_PropertyName); } }
        
        /// <summary>
        /// Only this byte array is a column; the Guid? view below is marked Ignore, so reading or
        /// writing the Guid goes through this raw array.
        /// </summary>
        [Column("CurrentPublishedId")]
        public byte[] CurrentPublishedId_raw { get; set; }               
        public static string CurrentPublishedId_PropertyName = "CurrentPublishedId";
        [Ignore]
        public Guid? CurrentPublishedId { 
            get {
                if (CurrentPublishedId_raw == null) { return null; }
                // new Guid(byte[]) needs exactly 16 bytes, which ToByteArray produces, so a Guid
                // written through the setter reads back unchanged; a stored blob of any other
                // length makes this throw ArgumentException.
                return new Guid(CurrentPublishedId_raw);
            } 
            set { 
                SetProperty(CurrentPublishedId_raw,
                            CurrentPublishedId_ConvertToBytes(value), 
                            value_ => CurrentPublishedId_raw = value_, 
                            CurrentPublishedId_PropertyName); } 
        }
        
        public static byte[] CurrentPublishedId_ConvertToBytes(Guid? guid) {
            if (!guid.HasValue) { return null; } return guid.Value.ToByteArray();
        }

        int? DisplayOrder_private;
        public static string DisplayOrder_PropertyName = "DisplayOrder";
        [Column("DisplayOrder")]
        public int? DisplayOrder { get { return DisplayOrder_private; } set { SetProperty(DisplayOrder_private, value, value_ => DisplayOrder_private = value_, DisplayOrder_PropertyName); } }




        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(ServiceProfilesEffectiveDatesId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(FormId.ToString());
            // Empty segments stand for nulls: Id 5, ids 3 and 9, no Guid and DisplayOrder 2 give
            // "5|3|9||2|". A present Guid is written in its hyphenated 36-character form.
            stringBuilder.Append("|");if (CurrentPublishedId != null) { stringBuilder.Append(CurrentPublishedId.ToString()); }
            stringBuilder.Append("|");if (DisplayOrder.HasValue) { stringBuilder.Append(DisplayOrder.ToString()); }
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
