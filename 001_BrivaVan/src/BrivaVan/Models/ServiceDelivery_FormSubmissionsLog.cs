using System;
using System.Linq;
using System.Text;
using SQLite;

namespace BrivaVan.Models
{
	#pragma warning disable 1591
    /// <summary>
    /// Maps one status entry for a submission, with the position and user recorded when the status
    /// was logged.
    /// </summary>
    [Table("ServiceDelivery_FormSubmissionsLog")]
    
	public class ServiceDelivery_FormSubmissionsLog : BaseModel
	{
	    public ServiceDelivery_FormSubmissionsLog() // For ORM
	    {
	        // With notification off, SetProperty only stores the value, so rows built by the ORM
	        // raise no change events.
	        NotifyIfPropertiesChange = false;   // Turn off property notification since this is just used for db access
	    }
	              
        /// <summary>
        /// Each log entry has its own Guid key, separate from the submission it belongs to.
        /// </summary>
        [PrimaryKey, NotNull, Column("Id")]
            
        public byte[] Id_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid Id
        {
            // Reading an unset Id generates and stores a new Guid, so later reads keep returning
            // that value.
            get { 
                if (Id_raw == null) {
                    return Id = Guid.NewGuid();
                } else {
                    return new Guid(Id_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.Id_raw, Id_ConvertToBytes(value),
                    val => this.Id_raw = val,
                    Id_PropertyName ); }
        }
        
        public static byte[] Id_ConvertToBytes(Guid guid) {
            return guid.ToByteArray(); 
        }
        
        public static string Id_PropertyName = "Id";

        [NotNull, Column("SubmissionId")]
            
        public byte[] SubmissionId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        /// <summary>
        /// Links the entry to its submission by the same 16-byte layout used for the submission
        /// key.
        /// </summary>
        [Ignore]        
        public Guid SubmissionId
        {
            // Reading this while unset produces a random Guid that matches no submission, so it
            // should be assigned before the row is saved.
            get { 
                if (SubmissionId_raw == null) {
                    return SubmissionId = Guid.NewGuid();
                } else {
                    return new Guid(SubmissionId_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.SubmissionId_raw, SubmissionId_ConvertToBytes(value),
                    val => this.SubmissionId_raw = val,
                    SubmissionId_PropertyName ); }
        }
        
        public static byte[] SubmissionId_ConvertToBytes(Guid guid) {
            return guid.ToByteArray(); 
        }
        
        public static string SubmissionId_PropertyName = "SubmissionId";

        /// <summary>
        /// StatusId is not nullable, so an unset status is stored as 0.
        /// </summary>
        private Int32 StatusId_private;

        [NotNull, Column("StatusId")]
            
        public Int32 StatusId
        {
            get { return StatusId_private; }
            set { SetProperty<System.Int32>(StatusId_private, value, val => StatusId_private = val, StatusId_PropertyName ); }
        }
        
        public static string StatusId_PropertyName = "StatusId";

        [NotNull, Column("LogDateTime")]
            
        public string LogDateTime_raw { get; set; }   // DateTime is not a supported type for sqlite.net so we need to use string as a placeholder and do conversion to/from DateTime when reading or writing from db
            
        [Ignore]        
        public DateTime LogDateTime
        {
            // Reading an unset log time stamps it with the current local time and keeps that
            // value.
            get { 
                if (LogDateTime_raw == null) {
                    return LogDateTime = DateTime.Now;
                } else {
                    return DateTime.Parse(LogDateTime_raw, System.Globalization.CultureInfo.InvariantCulture); 
                }
            }
            set { SetProperty<System.String>(this.LogDateTime_raw, LogDateTime_ConvertToString(value),
                    val => this.LogDateTime_raw = val,
                    LogDateTime_PropertyName ); }
        }
        
        /// <summary>
        /// Uses the same millisecond format as the other dates, so the text sorts in chronological
        /// order.
        /// </summary>
        public static string LogDateTime_ConvertToString(DateTime date) {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); 
        }
        
        public static string LogDateTime_PropertyName = "LogDateTime";

        /// <summary>
        /// Stored as degrees times 1,000,000 (the _GPSLatitude_scale factor), so only 6 decimal
        /// places survive.
        /// </summary>
        [Column("GPSLatitude")]
            
        public long? GPSLatitude_raw { get; set; }   // Lat/Long is decimal type but sqlite.net doesn't handle this so we store as scaled int and then convert when reading or writing from db
            
        private static long _GPSLatitude_scale = (long)Math.Pow(10, 6);
        
        [Ignore]        
        public decimal? GPSLatitude
        {
            // Dividing as decimal restores the value exactly. For example, 59123456 reads back as
            // 59.123456.
            get { 
                if (GPSLatitude_raw == null) {
                    return null;
                } else {
                    return (decimal)GPSLatitude_raw.Value / (decimal)_GPSLatitude_scale;
                }
            }
            set { SetProperty<System.Int64?>(this.GPSLatitude_raw, GPSLatitude_ConvertToInt(value),
                    val => this.GPSLatitude_raw = val,
                    GPSLatitude_PropertyName ); }
        }
        
        /// <summary>
        /// Floor rounds toward negative infinity, not toward zero. For example, 59.1234569 becomes
        /// 59123456, while -10.0000005 becomes -10000001.
        /// </summary>
        public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude) {
            if (arg_GPSLatitude == null) return null;
            // The product passes through double before flooring, so values near a step boundary
            // can land one unit off.
            return (long)Math.Floor((double)(arg_GPSLatitude.Value * (decimal)_GPSLatitude_scale)); 
        }
        
        public static string GPSLatitude_PropertyName = "GPSLatitude";

        [Column("GPSLongitude")]
            
        public long? GPSLongitude_raw { get; set; }   // Lat/Long is decimal type but sqlite.net doesn't handle this so we store as scaled int and then convert when reading or writing from db
            
        private static long _GPSLongitude_scale = (long)Math.Pow(10, 6);
        
        [Ignore]        
        public decimal? GPSLongitude
        {
            // Dividing as decimal restores the value exactly. For example, 10750000 reads back as
            // 10.75.
            get { 
                if (GPSLongitude_raw == null) {
                    return null;
                } else {
                    return (decimal)GPSLongitude_raw.Value / (decimal)_GPSLongitude_scale;
                }
            }
            set { SetProperty<System.Int64?>(this.GPSLongitude_raw, GPSLongitude_ConvertToInt(value),
                    val => this.GPSLongitude_raw = val,
                    GPSLongitude_PropertyName ); }
        }
        
        /// <summary>
        /// Same flooring as latitude: negative longitudes move one step further from zero when
        /// truncated.
        /// </summary>
        public static long? GPSLongitude_ConvertToInt(decimal? arg_GPSLongitude) {
            if (arg_GPSLongitude == null) return null;
            return (long)Math.Floor((double)(arg_GPSLongitude.Value * (decimal)_GPSLongitude_scale)); 
        }
        
        public static string GPSLongitude_PropertyName = "GPSLongitude";

        private Int32? UserId_private;

        [Column("UserId")]
            
        public Int32? UserId
        {
            get { return UserId_private; }
            set { SetProperty<System.Int32?>(UserId_private, value, val => UserId_private = val, UserId_PropertyName ); }
        }
        
        public static string UserId_PropertyName = "UserId";

        private Int32? EmployeeId_private;

        [Column("EmployeeId")]
            
        public Int32? EmployeeId
        {
            get { return EmployeeId_private; }
            set { SetProperty<System.Int32?>(EmployeeId_private, value, val => EmployeeId_private = val, EmployeeId_PropertyName ); }
        }
        
        public static string EmployeeId_PropertyName = "EmployeeId";

	    /// <summary>
	    /// Writes every field in declaration order, separated by "|" and followed by a trailing
	    /// "|". Null optional fields leave an empty slot.
	    /// </summary>
	    public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            
            // Reading Id, SubmissionId and LogDateTime here can assign generated values on an
            // unset row.
            sb.Append(Id.ToString());
            sb.Append("|");
            sb.Append(SubmissionId.ToString());
            sb.Append("|");
            sb.Append(StatusId.ToString());
            sb.Append("|");
            sb.Append(LogDateTime_ConvertToString(LogDateTime));
            sb.Append("|");
            if (GPSLatitude.HasValue)
            sb.Append(GPSLatitude.ToString());
            sb.Append("|");
            if (GPSLongitude.HasValue)
            sb.Append(GPSLongitude.ToString());
            sb.Append("|");
            if (UserId.HasValue)
            sb.Append(UserId.ToString());
            sb.Append("|");
            if (EmployeeId.HasValue)
            sb.Append(EmployeeId.ToString());
            sb.Append("|");
            
            return sb.ToString();
        }
	}
#pragma warning restore 1591
}
