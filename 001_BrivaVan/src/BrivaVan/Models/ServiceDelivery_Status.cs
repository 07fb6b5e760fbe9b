/*
 * Maps rows of one SQLite table holding a required Name, a StatusConstantId, an Inactive flag and
 * a LastUpdated time kept as invariant-culture text. The int, string, bool and DateTime properties
 * pass the current value, the new value, a storing lambda and their static name to the inherited
 * SetProperty. The constructor clears the inherited NotifyIfPropertiesChange flag, and ToString
 * writes the fields as one pipe-delimited line.
 */
using System;
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_Status")]
    public class ServiceDelivery_Status : BaseModel
    {
        public ServiceDelivery_Status() {
            NotifyIfPropertiesChange = false;
        }


        int Id_private;
        public static string Id_PropertyName = "Id";
        [PrimaryKey, NotNull, AutoIncrement, Column("Id")]
        public int Id { get { return Id_private; } set { SetProperty(Id_private, value, value_ => Id_private = value_, Id_PropertyName); } }


        string Name_private;
        public static string Name_PropertyName = "Name";
        [NotNull, Column("Name")]
        public string Name { get { return Name_private; } set { SetProperty(Name_private, value, value_ => Name_private = value_, Name_PropertyName); } }


        int StatusConstantId_private;
        public static string StatusConstantId_PropertyName = "StatusConstantId";
        [NotNull, Column("StatusConstantId")]
        public int StatusConstantId { get { return StatusConstantId_private; } set { SetProperty(StatusConstantId_private, value, value_ => StatusConstantId_private = value_, StatusConstantId_PropertyName); } }


        bool Inactive_private;
        public static string Inactive_PropertyName = "Inactive";
        [NotNull, Column("Inactive")]
        public bool Inactive { get { return Inactive_private; } set { SetProperty(Inactive_private, value, value_ => Inactive_private = value_, Inactive_PropertyName); } }

        [Column("LastUpdated"), NotNull]
        public string LastUpdated_raw { get; set; }
        public static string LastUpdated_PropertyName = "LastUpdated";
        [Ignore]
        public DateTime LastUpdated {
            // With no stored text, the current local time is assigned through the setter and
            // returned unrounded. Otherwise the stored yyyy-MM-dd HH:mm:ss.fff text is parsed with
            // the invariant culture and comes back with Kind Unspecified.
            get { return LastUpdated_raw == null ? (LastUpdated = DateTime.Now) : DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);  }
            set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), value_ => LastUpdated_raw = value_, LastUpdated_PropertyName); }
        }
        public static string LastUpdated_ConvertToString(DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            // Name must be non-null here because ToString is called on it. The bool is written as
            // True or False, so Id 4, Name A, constant 2 and an active row give "4|A|2|False|"
            // followed by the formatted time and a final pipe.
            stringBuilder.Append("|");stringBuilder.Append(Name.ToString());
            stringBuilder.Append("|");stringBuilder.Append(StatusConstantId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(Inactive.ToString());
            stringBuilder.Append("|");stringBuilder.Append(LastUpdated_ConvertToString(LastUpdated));
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
