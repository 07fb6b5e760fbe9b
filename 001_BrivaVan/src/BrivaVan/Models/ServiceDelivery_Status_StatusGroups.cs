/*
 * Maps rows of one SQLite table that link a StatusId to a StatusGroupId, one pair per row with its
 * own auto-incremented Id. Setters pass the current value, the new value, a storing lambda and the
 * static property name to the inherited SetProperty, and the constructor clears the inherited
 * NotifyIfPropertiesChange flag.
 */
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_Status_StatusGroups")]
    public class ServiceDelivery_Status_StatusGroups : BaseModel
    {
        public ServiceDelivery_Status_StatusGroups() {
            NotifyIfPropertiesChange = false;
        }


        int Id_private;
        public static string Id_PropertyName = "Id";
        [PrimaryKey, NotNull, AutoIncrement, Column("Id")]
        public int Id { get { return Id_private; } set { SetProperty(Id_private, value, value_ => Id_private = value_, Id_PropertyName); } }


        int StatusId_private;
        public static string StatusId_PropertyName = "StatusId";
        [NotNull, Column("StatusId")]
        public int StatusId { get { return StatusId_private; } set { SetProperty(StatusId_private, value, value_ => StatusId_private = value_, StatusId_PropertyName); } }


        int StatusGroupId_private;
        public static string StatusGroupId_PropertyName = "StatusGroupId";
        [NotNull, Column("StatusGroupId")]
        public int StatusGroupId { get { return StatusGroupId_private; } set { SetProperty(StatusGroupId_private, value, value_ => StatusGroupId_private = value_, StatusGroupId_PropertyName); } }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(StatusId.ToString());
            // Both ids are plain ints, so a row never assigned gives "0|0|0|". The same StatusId
            // may appear with several groups because no unique constraint is declared.
            stringBuilder.Append("|");stringBuilder.Append(StatusGroupId.ToString());
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
