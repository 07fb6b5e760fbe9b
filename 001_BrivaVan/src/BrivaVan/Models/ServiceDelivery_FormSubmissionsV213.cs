using System;
using System.Linq;
using System.Text;
using SQLite;

namespace BrivaVan.Models
{
	#pragma warning disable 1591
    /// <summary>
    /// Maps a form submission row. Guid, DateTime and decimal values are stored as byte[], string
    /// and scaled long columns, with [Ignore] wrappers converting them on each access.
    /// </summary>
    [Table("ServiceDelivery_FormSubmissions")]
    
	public class ServiceDelivery_FormSubmissionsV213 : BaseModel
	{
	    /// <summary>
	    /// The ORM needs a parameterless constructor to build rows when it reads them.
	    /// </summary>
	    public ServiceDelivery_FormSubmissionsV213() // For ORM
	    {
	        // With notification off, SetProperty only stores the value, so rows built by the ORM
	        // raise no change events.
	        NotifyIfPropertiesChange = false;   // Turn off property notification since this is just used for db access
	    }
	              
        /// <summary>
        /// This is the primary key, so two submissions must never share the same 16 bytes.
        /// </summary>
        [PrimaryKey, NotNull, Column("SubmissionId")]
            
        public byte[] SubmissionId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        /// <summary>
        /// Only SubmissionId_raw is mapped; this wrapper converts on every read and write.
        /// </summary>
        [Ignore]        
        public Guid SubmissionId
        {
            // Reading while the raw bytes are null creates and stores a new Guid, so the first
            // read assigns the key and later reads return that same value.
            get { 
                if (SubmissionId_raw == null) {
                    return SubmissionId = Guid.NewGuid();
                } else {
                    // The stored array must be exactly 16 bytes or the Guid constructor throws.
                    return new Guid(SubmissionId_raw); 
                }
            }
            // The value is converted to bytes before SetProperty compares and stores it, so the
            // raw column and the wrapper always hold the same value.
            set { SetProperty<System.Byte[]>(this.SubmissionId_raw, SubmissionId_ConvertToBytes(value),
                    val => this.SubmissionId_raw = val,
                    SubmissionId_PropertyName ); }
        }
        
        /// <summary>
        /// Gives the byte layout written to the key column. Queries that match on SubmissionId_raw
        /// must pass bytes made the same way.
        /// </summary>
        public static byte[] SubmissionId_ConvertToBytes(Guid guid) {
            return guid.ToByteArray(); 
        }
        
        public static string SubmissionId_PropertyName = "SubmissionId";

        [Column("PublishedId")]
            
        public byte[] PublishedId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid? PublishedId
        {
            // Null bytes mean no published id; this wrapper never generates one.
            get { 
                if (PublishedId_raw == null) {
                    return null;
                } else {
                    return new Guid(PublishedId_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.PublishedId_raw, PublishedId_ConvertToBytes(value),
                    val => this.PublishedId_raw = val,
                    PublishedId_PropertyName ); }
        }
        
        /// <summary>
        /// Null maps to a null column, so an unset optional id round-trips as null rather than
        /// Guid.Empty.
        /// </summary>
        public static byte[] PublishedId_ConvertToBytes(Guid? guid) {
            if (!guid.HasValue) return null;
            return guid.Value.ToByteArray(); 
        }
        
        public static string PublishedId_PropertyName = "PublishedId";

        [Column("IncidentId")]
            
        public byte[] IncidentId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid? IncidentId
        {
            // An incident link is optional; null raw bytes read back as null.
            get { 
                if (IncidentId_raw == null) {
                    return null;
                } else {
                    return new Guid(IncidentId_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.IncidentId_raw, IncidentId_ConvertToBytes(value),
                    val => this.IncidentId_raw = val,
                    IncidentId_PropertyName ); }
        }
        
        public static byte[] IncidentId_ConvertToBytes(Guid? guid) {
            if (!guid.HasValue) return null;
            return guid.Value.ToByteArray(); 
        }
        
        public static string IncidentId_PropertyName = "IncidentId";

        /// <summary>
        /// Backing field for the optional duty link. Null means the submission is not tied to a
        /// duty.
        /// </summary>
        private Int32? DutyId_private;

        [Column("DutyId")]
            
        public Int32? DutyId
        {
            get { return DutyId_private; }
            set { SetProperty<System.Int32?>(DutyId_private, value, val => DutyId_private = val, DutyId_PropertyName ); }
        }
        
        public static string DutyId_PropertyName = "DutyId";

        private Int32? EmployeeId_private;

        [Column("EmployeeId")]
            
        public Int32? EmployeeId
        {
            get { return EmployeeId_private; }
            set { SetProperty<System.Int32?>(EmployeeId_private, value, val => EmployeeId_private = val, EmployeeId_PropertyName ); }
        }
        
        public static string EmployeeId_PropertyName = "EmployeeId";

        /// <summary>
        /// NotNull means a row can only be inserted once a start date has been set or read.
        /// </summary>
        [NotNull, Column("StartDate")]
            
        public string StartDate_raw { get; set; }   // DateTime is not a supported type for sqlite.net so we need to use string as a placeholder and do conversion to/from DateTime when reading or writing from db
            
        [Ignore]        
        public DateTime StartDate
        {
            // Reading an unset start date stamps it with the current local time and stores it, so
            // the first read fixes the value.
            get { 
                if (StartDate_raw == null) {
                    return StartDate = DateTime.Now;
                } else {
                    // Parsing relies on the fixed format written by StartDate_ConvertToString.
                    return DateTime.Parse(StartDate_raw, System.Globalization.CultureInfo.InvariantCulture); 
                }
            }
            set { SetProperty<System.String>(this.StartDate_raw, StartDate_ConvertToString(value),
                    val => this.StartDate_raw = val,
                    StartDate_PropertyName ); }
        }
        
        /// <summary>
        /// Keeps millisecond precision and drops finer ticks and DateTimeKind. For example,
        /// 2:05:09.1234567 PM is stored as "… 14:05:09.123".
        /// </summary>
        public static string StartDate_ConvertToString(DateTime date) {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); 
        }
        
        public static string StartDate_PropertyName = "StartDate";

        [Column("EndDate")]
            
        public string EndDate_raw { get; set; }   // DateTime is not a supported type for sqlite.net so we need to use string as a placeholder and do conversion to/from DateTime when reading or writing from db
            
        [Ignore]        
        public DateTime? EndDate
        {
            // An end date is optional; null means the submission has no recorded end.
            get { 
                if (EndDate_raw == null) {
                    return null;
                } else {
                    return DateTime.Parse(EndDate_raw, System.Globalization.CultureInfo.InvariantCulture); 
                }
            }
            set { SetProperty<System.String>(this.EndDate_raw, EndDate_ConvertToString(value),
                    val => this.EndDate_raw = val,
                    EndDate_PropertyName ); }
        }
        
        /// <summary>
        /// Null stays null so the EndDate column can hold no value.
        /// </summary>
        public static string EndDate_ConvertToString(DateTime? date) {
            if (!date.HasValue) return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); 
        }
        
        public static string EndDate_PropertyName = "EndDate";

        /// <summary>
        /// Duration is stored as given; nothing here derives it from StartDate and EndDate.
        /// </summary>
        private Int32? Duration_private;

        [Column("Duration")]
            
        public Int32? Duration
        {
            get { return Duration_private; }
            set { SetProperty<System.Int32?>(Duration_private, value, val => Duration_private = val, Duration_PropertyName ); }
        }
        
        public static string Duration_PropertyName = "Duration";

        [Column("TourDefinitionLocationId")]
            
        public byte[] TourDefinitionLocationId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid? TourDefinitionLocationId
        {
            // Optional tour location link; null raw bytes read back as null.
            get { 
                if (TourDefinitionLocationId_raw == null) {
                    return null;
                } else {
                    return new Guid(TourDefinitionLocationId_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.TourDefinitionLocationId_raw, TourDefinitionLocationId_ConvertToBytes(value),
                    val => this.TourDefinitionLocationId_raw = val,
                    TourDefinitionLocationId_PropertyName ); }
        }
        
        public static byte[] TourDefinitionLocationId_ConvertToBytes(Guid? guid) {
            if (!guid.HasValue) return null;
            return guid.Value.ToByteArray(); 
        }
        
        public static string TourDefinitionLocationId_PropertyName = "TourDefinitionLocationId";

        [Column("TourId")]
            
        public byte[] TourId_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid? TourId
        {
            // Optional tour link; null raw bytes read back as null.
            get { 
                if (TourId_raw == null) {
                    return null;
                } else {
                    return new Guid(TourId_raw); 
                }
            }
            set { SetProperty<System.Byte[]>(this.TourId_raw, TourId_ConvertToBytes(value),
                    val => this.TourId_raw = val,
                    TourId_PropertyName ); }
        }
        
        public static byte[] TourId_ConvertToBytes(Guid? guid) {
            if (!guid.HasValue) return null;
            return guid.Value.ToByteArray(); 
        }
        
        public static string TourId_PropertyName = "TourId";

	    /// <summary>
	    /// Writes every field in declaration order, separated by "|" and followed by a trailing
	    /// "|". Null optional fields leave an empty slot, so field positions never shift.
	    /// </summary>
	    public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            
            // Reading SubmissionId here can assign a new Guid if none is set yet, so ToString can
            // change the object.
            sb.Append(SubmissionId.ToString());
            sb.Append("|");
            if (PublishedId.HasValue)
            sb.Append(PublishedId.ToString());
            sb.Append("|");
            if (IncidentId.HasValue)
            sb.Append(IncidentId.ToString());
            sb.Append("|");
            if (DutyId.HasValue)
            sb.Append(DutyId.ToString());
            sb.Append("|");
            if (EmployeeId.HasValue)
            sb.Append(EmployeeId.ToString());
            sb.Append("|");
            // Reading StartDate here can stamp the current time on an unset row.
            sb.Append(StartDate_ConvertToString(StartDate));
            sb.Append("|");
            if (EndDate.HasValue)
            sb.Append(EndDate_ConvertToString(EndDate));
            sb.Append("|");
            if (Duration.HasValue)
            sb.Append(Duration.ToString());
            sb.Append("|");
            if (TourDefinitionLocationId.HasValue)
            sb.Append(TourDefinitionLocationId.ToString());
            sb.Append("|");
            if (TourId.HasValue)
            sb.Append(TourId.ToString());
            sb.Append("|");
            
            return sb.ToString();
        }
	}
#pragma warning restore 1591
}
