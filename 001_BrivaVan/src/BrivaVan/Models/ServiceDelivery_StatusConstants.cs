/*
 * Maps rows of one SQLite table pairing an auto-incremented Id with a required Name. Both setters
 * pass the current value, the new value, a storing lambda and the static property name to the
 * inherited SetProperty, and the constructor clears the inherited NotifyIfPropertiesChange flag.
 */
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_StatusConstants")]
    public class ServiceDelivery_StatusConstants : BaseModel
    {
        public ServiceDelivery_StatusConstants() {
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

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            // Name must be set before this runs because ToString is called on it; Id 3 with Name A
            // gives "3|A|".
            stringBuilder.Append("|");stringBuilder.Append(Name.ToString());
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
