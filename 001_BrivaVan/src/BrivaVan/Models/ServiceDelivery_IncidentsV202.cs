/*
 * Maps the ServiceDelivery_Incidents table with the eight columns of ServiceDelivery_IncidentsV184
 * plus a nullable TourId, which, like Id, is a Guid stored as a byte blob. Unlike Id, TourId keeps
 * null as null in both directions instead of generating a value. ToString writes nine
 * pipe-terminated fields.
 */
using System;
using System.Text;

namespace BrivaVan.Models
{
    [SQLite.Table("ServiceDelivery_Incidents")]
    public class ServiceDelivery_IncidentsV202 : BaseModel
    {
        public ServiceDelivery_IncidentsV202()
        {
            NotifyIfPropertiesChange = false;
        }
        /// <summary>
        /// Read or assign Id before insert: the column is NotNull, and a new instance holds no
        /// bytes until the getter generates a Guid.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("Id")]
        public byte[] Id_raw { get; set; }
        [SQLite.Ignore]
        public System.Guid Id
        {
            // The generated Guid is stored through the setter, so repeated reads agree;
            // ToByteArray order is used in both directions, so the blob and the Guid round-trip
            // exactly.
            get { if (Id_raw == null) { return (Id = System.Guid.NewGuid()); } return new System.Guid(Id_raw); }
            set { base.SetProperty(Id_raw, Id_ConvertToBytes(value), (x) => Id_raw = x, Id_PropertyName); }
        }
        public static byte[] Id_ConvertToBytes(System.Guid guid) { return guid.ToByteArray(); }
        public static string Id_PropertyName = "Id";
        
        private System.Nullable<int> DutyId_private = null;
        [SQLite.Column("DutyId")]
        public System.Nullable<int> DutyId
        {
            get { return DutyId_private; }
            set { base.SetProperty(DutyId_private, value, (x) => DutyId_private = x, DutyId_PropertyName); }
        }
        public static string DutyId_PropertyName = "DutyId";
        
        private int SiteId_private = 0;
        [SQLite.NotNull, SQLite.Column("SiteId")]
        public int SiteId
        {
            get { return SiteId_private; }
            set { base.SetProperty(SiteId_private, value, (x) => SiteId_private = x, SiteId_PropertyName); }
        }
        public static string SiteId_PropertyName = "SiteId";
        
        private System.Nullable<int> EmployeeId_private = null;
        [SQLite.Column("EmployeeId")]
        public System.Nullable<int> EmployeeId
        {
            get { return EmployeeId_private; }
            set { base.SetProperty(EmployeeId_private, value, (x) => EmployeeId_private = x, EmployeeId_PropertyName); }
        }
        public static string EmployeeId_PropertyName = "EmployeeId";
        
        private System.Nullable<int> UserId_private = null;
        [SQLite.Column("UserId")]
        public System.Nullable<int> UserId
        {
            get { return UserId_private; }
            set { base.SetProperty(UserId_private, value, (x) => UserId_private = x, UserId_PropertyName); }
        }
        public static string UserId_PropertyName = "UserId";
        
        private int IncidentTypeId_private = 0;
        [SQLite.NotNull, SQLite.Column("IncidentTypeId")]
        public int IncidentTypeId
        {
            get { return IncidentTypeId_private; }
            set { base.SetProperty(IncidentTypeId_private, value, (x) => IncidentTypeId_private = x, IncidentTypeId_PropertyName); }
        }
        public static string IncidentTypeId_PropertyName = "IncidentTypeId";
        
        /// <summary>
        /// Must be filled before insert. Reading LastUpdated does that by stamping DateTime.Now,
        /// and every later read parses the stored text, dropping sub-millisecond ticks.
        /// </summary>
        [SQLite.NotNull]
        [SQLite.Column("LastUpdated")]
        public string LastUpdated_raw { get; set; }
        [SQLite.Ignore]
        public System.DateTime LastUpdated
        {
            get { if (LastUpdated_raw == null) { return (LastUpdated = System.DateTime.Now); } return System.DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture); }
            set { base.SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), (x) => LastUpdated_raw = x, LastUpdated_PropertyName); }
        }
        public static string LastUpdated_ConvertToString(System.DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); }
        public static string LastUpdated_PropertyName = "LastUpdated";
        
        private string Title_private = null;
        [SQLite.Column("Title")]
        public string Title
        {
            get { return Title_private; }
            set { base.SetProperty(Title_private, value, (x) => Title_private = x, Title_PropertyName); }
        }
        public static string Title_PropertyName = "Title";
        
        /// <summary>
        /// Has no NotNull attribute, so the column may hold NULL, which the TourId getter returns
        /// as a null Guid?.
        /// </summary>
        [SQLite.Column("TourId")]
        public byte[] TourId_raw { get; set; }
        /// <summary>
        /// The getter and TourId_ConvertToBytes mirror each other: null raw bytes give null, and a
        /// value gives its 16 ToByteArray bytes, so assigning null clears the column. A stored blob
        /// that is not 16 bytes long makes the getter throw.
        /// </summary>
        [SQLite.Ignore]
        public System.Nullable<System.Guid> TourId
        {
            get { if (TourId_raw == null) { return null; } return new System.Nullable<System.Guid>(new System.Guid(TourId_raw)); }
            set { base.SetProperty(TourId_raw, TourId_ConvertToBytes(value), (x) => TourId_raw = x, TourId_PropertyName); }
        }
        /// <summary>
        /// Returns null for a missing value rather than an empty array, which keeps the column
        /// NULL.
        /// </summary>
        public static byte[] TourId_ConvertToBytes(System.Nullable<System.Guid> guid) { if (guid.HasValue == false) { return null; } return guid.Value.ToByteArray(); }
        public static string TourId_PropertyName = "TourId";
        

        /// <summary>
        /// Writes nine fields, each followed by a pipe. A present TourId prints in the Guid's
        /// default hyphenated form, while an absent one leaves the last field empty, so the line
        /// ends in "||" when Title is also null.
        /// </summary>
        public override string ToString()
        {

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Reading Id and LastUpdated here fills their raw columns on a fresh instance, so
            // printing an unsaved object changes it.
            builder.Append(Id.ToString());
            builder.Append("|");
            if (DutyId.HasValue)
            {
                builder.Append(DutyId.ToString());
            }
            builder.Append("|");
            builder.Append(SiteId.ToString());
            builder.Append("|");
            if (EmployeeId.HasValue)
            {
                builder.Append(EmployeeId.ToString());
            }
            builder.Append("|");
            if (UserId.HasValue)
            {
                builder.Append(UserId.ToString());
            }
            builder.Append("|");
            builder.Append(IncidentTypeId.ToString());
            builder.Append("|");
            builder.Append(LastUpdated_ConvertToString(LastUpdated));
            builder.Append("|");
            if (Title != null)
            {
                builder.Append(Title.ToString());
            }
            builder.Append("|");
            if (TourId.HasValue)
            {
                builder.Append(TourId.ToString());
            }
            builder.Append("|");
            return builder.ToString();
        }
        
    }
}
