/*
 * Maps rows of one SQLite table holding a required Name, an Inactive flag and a LastUpdated time
 * stored as text in the pattern yyyy-MM-dd HH:mm:ss.fff. The int, string, bool and DateTime
 * properties route the current value, the new value, a storing lambda and their static name
 * through the inherited SetProperty. The constructor clears the inherited NotifyIfPropertiesChange
 * flag, and ToString joins the fields with pipes.
 */
using System;
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_StatusGroups")]
    public class ServiceDelivery_StatusGroups : BaseModel
    {
        public ServiceDelivery_StatusGroups() {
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


        bool Inactive_private;
        public static string Inactive_PropertyName = "Inactive";
        [NotNull, Column("Inactive")]
        public bool Inactive { get { return Inactive_private; } set { SetProperty(Inactive_private, value, value_ => Inactive_private = value_, Inactive_PropertyName); } }

        [Column("LastUpdated"), NotNull]
        public string LastUpdated_raw { get; set; }
        public static string LastUpdated_PropertyName = "LastUpdated";
        [Ignore]
        public DateTime LastUpdated {
            // A null raw value is filled with DateTime.Now through the setter, so merely reading
            // the property writes to the object. Stored text that does not parse makes
            // DateTime.Parse throw FormatException.
            get { return LastUpdated_raw == null ? (LastUpdated = DateTime.Now) : DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);  }
            set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), value_ => LastUpdated_raw = value_, LastUpdated_PropertyName); }
        }
        public static string LastUpdated_ConvertToString(DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(Name.ToString());
            // Name must be non-null here; the LastUpdated read below can assign the current time
            // when none is stored.
            stringBuilder.Append("|");stringBuilder.Append(Inactive.ToString());
            stringBuilder.Append("|");stringBuilder.Append(LastUpdated_ConvertToString(LastUpdated));
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
