/*
 * Maps one row of the ServiceDelivery_IncidentTypes SQLite table through sqlite-net attributes.
 * Each column is a private backing field behind a property whose setter hands the old value, the
 * new value, an assignment lambda and the column's name string to BaseModel.SetProperty.
 * LastUpdated is not mapped itself: it converts to and from the text column LastUpdated_raw, and
 * reading it on a row with nothing stored stamps the current time. ToString joins every column
 * into one pipe-separated line in declaration order.
 */
using System;
using System.Text;

namespace BrivaVan.Models
{
    [SQLite.Table("ServiceDelivery_IncidentTypes")]
    public class ServiceDelivery_IncidentTypes : BaseModel
    {
        /// <summary>
        /// Sets the base-class flag NotifyIfPropertiesChange to false before any property is
        /// assigned, so the flag starts off for every instance.
        /// </summary>
        public ServiceDelivery_IncidentTypes()
        {
            NotifyIfPropertiesChange = false;
        }
        private int Id_private;
        /// <summary>
        /// AutoIncrement lets the database supply the key on insert, so a new instance holds 0
        /// until then.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.NotNull, SQLite.AutoIncrement, SQLite.Column("Id")]
        public int Id
        {
            get { return Id_private; }
            set { base.SetProperty(Id_private, value, (x) => Id_private = x, Id_PropertyName); }
        }
        /// <summary>
        /// This name string is passed to SetProperty with each change, and every other
        /// *_PropertyName field here follows the same pattern, holding the same text as its column
        /// name.
        /// </summary>
        public static string Id_PropertyName = "Id";
        
        private string Name_private;
        [SQLite.NotNull, SQLite.Column("Name")]
        public string Name
        {
            get { return Name_private; }
            set { base.SetProperty(Name_private, value, (x) => Name_private = x, Name_PropertyName); }
        }
        public static string Name_PropertyName = "Name";
        
        /// <summary>
        /// Description is the only text column here without NotNull, so null is a valid stored
        /// value, and ToString writes an empty field for it.
        /// </summary>
        private string Description_private = null;
        [SQLite.Column("Description")]
        public string Description
        {
            get { return Description_private; }
            set { base.SetProperty(Description_private, value, (x) => Description_private = x, Description_PropertyName); }
        }
        public static string Description_PropertyName = "Description";
        
        /// <summary>
        /// Icon is NotNull in the table but starts null in code, so it has to be assigned before
        /// insert; the same holds for Name.
        /// </summary>
        private string Icon_private;
        [SQLite.NotNull, SQLite.Column("Icon")]
        public string Icon
        {
            get { return Icon_private; }
            set { base.SetProperty(Icon_private, value, (x) => Icon_private = x, Icon_PropertyName); }
        }
        public static string Icon_PropertyName = "Icon";
        
        private int StatusGroupId_private = 0;
        [SQLite.NotNull, SQLite.Column("StatusGroupId")]
        public int StatusGroupId
        {
            get { return StatusGroupId_private; }
            set { base.SetProperty(StatusGroupId_private, value, (x) => StatusGroupId_private = x, StatusGroupId_PropertyName); }
        }
        public static string StatusGroupId_PropertyName = "StatusGroupId";
        
        private bool Inactive_private = false;
        [SQLite.NotNull, SQLite.Column("Inactive")]
        public bool Inactive
        {
            get { return Inactive_private; }
            set { base.SetProperty(Inactive_private, value, (x) => Inactive_private = x, Inactive_PropertyName); }
        }
        public static string Inactive_PropertyName = "Inactive";
        
        /// <summary>
        /// The column actually stored for the time. It is NotNull, so LastUpdated must be set or
        /// read before insert; either one fills it with text from LastUpdated_ConvertToString.
        /// </summary>
        [SQLite.NotNull]
        [SQLite.Column("LastUpdated")]
        public string LastUpdated_raw { get; set; }
        /// <summary>
        /// The mapper ignores this property. On an empty row the getter assigns DateTime.Now
        /// through the setter, which stores it as text, and returns the full-precision value. Later
        /// reads parse that text back, so anything below a millisecond is lost: 0.1234567 s in the
        /// seconds comes back as 0.123 s. The text carries no zone, so parsed values have
        /// DateTimeKind.Unspecified.
        /// </summary>
        [SQLite.Ignore]
        public System.DateTime LastUpdated
        {
            get { if (LastUpdated_raw == null) { return (LastUpdated = System.DateTime.Now); } return System.DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture); }
            set { base.SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), (x) => LastUpdated_raw = x, LastUpdated_PropertyName); }
        }
        /// <summary>
        /// The pattern is fixed-width, uses the invariant culture and a 24-hour clock, and keeps
        /// milliseconds. As a result, stored texts sort in time order, and DateTime.Parse with the
        /// invariant culture reads them back.
        /// </summary>
        public static string LastUpdated_ConvertToString(System.DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }
        public static string LastUpdated_PropertyName = "LastUpdated";
        
        private bool Image_private = false;
        [SQLite.NotNull, SQLite.Column("Image")]
        public bool Image
        {
            get { return Image_private; }
            set { base.SetProperty(Image_private, value, (x) => Image_private = x, Image_PropertyName); }
        }
        public static string Image_PropertyName = "Image";
        
        private bool Video_private = false;
        [SQLite.NotNull, SQLite.Column("Video")]
        public bool Video
        {
            get { return Video_private; }
            set { base.SetProperty(Video_private, value, (x) => Video_private = x, Video_PropertyName); }
        }
        public static string Video_PropertyName = "Video";
        
        private int AuthorType_private = 0;
        [SQLite.NotNull, SQLite.Column("AuthorType")]
        public int AuthorType
        {
            get { return AuthorType_private; }
            set { base.SetProperty(AuthorType_private, value, (x) => AuthorType_private = x, AuthorType_PropertyName); }
        }
        public static string AuthorType_PropertyName = "AuthorType";
        
        private bool EnableSharing_private = false;
        [SQLite.NotNull, SQLite.Column("EnableSharing")]
        public bool EnableSharing
        {
            get { return EnableSharing_private; }
            set { base.SetProperty(EnableSharing_private, value, (x) => EnableSharing_private = x, EnableSharing_PropertyName); }
        }
        public static string EnableSharing_PropertyName = "EnableSharing";
        

        /// <summary>
        /// Writes eleven fields, each followed by a pipe including the last, and booleans print as
        /// True or False. Name and Icon are dereferenced without a null check, so they must be set
        /// before calling. For example, Id 4, Name "Leak" and no description start the line with
        /// "4|Leak||".
        /// </summary>
        public override string ToString()
        {

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(Id.ToString());
            builder.Append("|");
            builder.Append(Name.ToString());
            builder.Append("|");
            if (Description != null)
            {
                builder.Append(Description.ToString());
            }
            builder.Append("|");
            builder.Append(Icon.ToString());
            builder.Append("|");
            builder.Append(StatusGroupId.ToString());
            builder.Append("|");
            builder.Append(Inactive.ToString());
            builder.Append("|");
            // This goes through the LastUpdated getter, so on an instance with no stored time,
            // printing it also fills LastUpdated_raw with the current time.
            builder.Append(LastUpdated_ConvertToString(LastUpdated));
            builder.Append("|");
            builder.Append(Image.ToString());
            builder.Append("|");
            builder.Append(Video.ToString());
            builder.Append("|");
            builder.Append(AuthorType.ToString());
            builder.Append("|");
            builder.Append(EnableSharing.ToString());
            builder.Append("|");
            return builder.ToString();
        }
        
    }
}
