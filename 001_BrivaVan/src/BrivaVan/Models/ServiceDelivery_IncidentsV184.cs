/*
 * Maps a row of the ServiceDelivery_Incidents table with eight columns: a Guid key stored as a
 * byte blob, three optional integer ids, two required integer ids, a LastUpdated time stored as
 * text and an optional Title. The Guid and time properties are ignored by the mapper and convert
 * to and from their _raw columns, and both getters fill their raw column on first read when it is
 * empty. Other classes in this document name the same table and add TourId, then LocationId.
 * ToString writes the columns pipe-separated in declaration order.
 */
using System;
using System.Text;

namespace BrivaVan.Models
{
    [SQLite.Table("ServiceDelivery_Incidents")]
    public class ServiceDelivery_IncidentsV184 : BaseModel
    {
        public ServiceDelivery_IncidentsV184()
        {
            NotifyIfPropertiesChange = false;
        }
        /// <summary>
        /// The stored key is NotNull and holds nothing on a new instance, so Id must be read or
        /// assigned before the row is inserted.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("Id")]
        public byte[] Id_raw { get; set; }
        /// <summary>
        /// Reading Id on a fresh instance generates a new Guid and stores its bytes, so every later
        /// read returns the same value. The bytes follow Guid.ToByteArray order, in which the first
        /// three groups are little-endian, so they differ from the hex order of the string form. A
        /// raw value that is not 16 bytes long makes the Guid constructor throw.
        /// </summary>
        [SQLite.Ignore]
        public System.Guid Id
        {
            get { if (Id_raw == null) { return (Id = System.Guid.NewGuid()); } return new System.Guid(Id_raw); }
            set { base.SetProperty(Id_raw, Id_ConvertToBytes(value), (x) => Id_raw = x, Id_PropertyName); }
        }
        public static byte[] Id_ConvertToBytes(System.Guid guid) { return guid.ToByteArray(); }
        public static string Id_PropertyName = "Id";
        
        /// <summary>
        /// Nullable columns map to nullable ints, and ToString leaves the field empty when one has
        /// no value.
        /// </summary>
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
        
        [SQLite.NotNull]
        [SQLite.Column("LastUpdated")]
        public string LastUpdated_raw { get; set; }
        /// <summary>
        /// Round-trips through LastUpdated_raw as text: an empty row gets DateTime.Now on first
        /// read, and later reads are parsed from the millisecond-precision invariant text.
        /// </summary>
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
        /// Always writes eight fields, each closed by a pipe. For example, a row with only SiteId 7
        /// and IncidentTypeId 3 set reads as the Guid, then "||7|||3|", the time and "||". Reading
        /// Id and LastUpdated here fills their raw columns on an unsaved instance.
        /// </summary>
        public override string ToString()
        {

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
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
            return builder.ToString();
        }
        
    }
}
