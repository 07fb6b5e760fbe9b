/*
 * Maps rows of one SQLite table that pair a StatusId and a CultureId with a required Name. Each
 * setter passes the current value, the new value, a storing lambda and the static property name to
 * the inherited SetProperty. The constructor clears the inherited NotifyIfPropertiesChange flag,
 * and ToString writes the four fields between pipes.
 */
using System.Linq;
using System.Text;
using SQLite;
namespace BrivaVan.Models
{
    [Table("ServiceDelivery_StatusTranslate")]
    public class ServiceDelivery_StatusTranslate : BaseModel
    {
        public ServiceDelivery_StatusTranslate() {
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


        int CultureId_private;
        public static string CultureId_PropertyName = "CultureId";
        /// <summary>
        /// No Indexed or Unique attribute is declared, so sqlite-net builds no constraint and two
        /// rows may share the same StatusId and CultureId.
        /// </summary>
        [NotNull, Column("CultureId")]
        public int CultureId { get { return CultureId_private; } set { SetProperty(CultureId_private, value, value_ => CultureId_private = value_, CultureId_PropertyName); } }


        string Name_private;
        public static string Name_PropertyName = "Name";
        [NotNull, Column("Name")]
        public string Name { get { return Name_private; } set { SetProperty(Name_private, value, value_ => Name_private = value_, Name_PropertyName); } }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(Id.ToString());
            stringBuilder.Append("|");stringBuilder.Append(StatusId.ToString());
            stringBuilder.Append("|");stringBuilder.Append(CultureId.ToString());
            // Name must be non-null because ToString is called on it; Id 8, StatusId 4, CultureId
            // 1 and Name A give "8|4|1|A|".
            stringBuilder.Append("|");stringBuilder.Append(Name.ToString());
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }
    }
}
