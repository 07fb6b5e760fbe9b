/*
 * Maps a row of the ServiceDelivery_IncidentTypesTranslate table that pairs two integer keys,
 * IncidentTypeId and CultureId, with a required Name and an optional Description. It uses the same
 * backing-field and SetProperty pattern as the other models here, and ToString prints the four
 * columns pipe-separated.
 */
using System.Text;

namespace BrivaVan.Models
{
    [SQLite.Table("ServiceDelivery_IncidentTypesTranslate")]
    public class ServiceDelivery_IncidentTypesTranslate : BaseModel
    {
        public ServiceDelivery_IncidentTypesTranslate()
        {
            NotifyIfPropertiesChange = false;
        }
        private int IncidentTypeId_private = 0;
        /// <summary>
        /// Both IncidentTypeId and CultureId carry the PrimaryKey attribute and neither is
        /// AutoIncrement, so the caller supplies both values; each is 0 on a new instance.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("IncidentTypeId")]
        public int IncidentTypeId
        {
            get { return IncidentTypeId_private; }
            set { base.SetProperty(IncidentTypeId_private, value, (x) => IncidentTypeId_private = x, IncidentTypeId_PropertyName); }
        }
        public static string IncidentTypeId_PropertyName = "IncidentTypeId";
        
        private int CultureId_private = 0;
        [SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("CultureId")]
        public int CultureId
        {
            get { return CultureId_private; }
            set { base.SetProperty(CultureId_private, value, (x) => CultureId_private = x, CultureId_PropertyName); }
        }
        public static string CultureId_PropertyName = "CultureId";
        
        private string Name_private;
        /// <summary>
        /// Name is NotNull but starts null, so it must be assigned before insert.
        /// </summary>
        [SQLite.NotNull, SQLite.Column("Name")]
        public string Name
        {
            get { return Name_private; }
            set { base.SetProperty(Name_private, value, (x) => Name_private = x, Name_PropertyName); }
        }
        public static string Name_PropertyName = "Name";
        
        private string Description_private = null;
        [SQLite.Column("Description")]
        public string Description
        {
            get { return Description_private; }
            set { base.SetProperty(Description_private, value, (x) => Description_private = x, Description_PropertyName); }
        }
        public static string Description_PropertyName = "Description";
        

        /// <summary>
        /// Name is dereferenced without a null check while Description has one, so Name must be set
        /// before calling. For example, keys 4 and 2 with Name "Fuite" and no description give
        /// "4|2|Fuite||".
        /// </summary>
        public override string ToString()
        {

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(IncidentTypeId.ToString());
            builder.Append("|");
            builder.Append(CultureId.ToString());
            builder.Append("|");
            builder.Append(Name.ToString());
            builder.Append("|");
            if (Description != null)
            {
                builder.Append(Description.ToString());
            }
            builder.Append("|");
            return builder.ToString();
        }
        
    }
}
