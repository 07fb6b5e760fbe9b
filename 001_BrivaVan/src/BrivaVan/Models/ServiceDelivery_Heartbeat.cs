using System;
using System.Linq;
using System.Text;
using SQLite;

namespace BrivaVan.Models
{
	#pragma warning disable 1591
    /// <summary>
    /// Maps a periodic location record for a duty.
    /// </summary>
    [Table("ServiceDelivery_Heartbeat")]
    
	public class ServiceDelivery_Heartbeat : BaseModel
	{
	    public ServiceDelivery_Heartbeat() // For ORM
	    {
	        // With notification off, SetProperty only stores the value, so rows built by the ORM
	        // raise no change events.
	        NotifyIfPropertiesChange = false;   // Turn off property notification since this is just used for db access
	    }
	              
        [PrimaryKey, NotNull, Column("Id")]
            
        public byte[] Id_raw { get; set; }   // Guid is not a supported type for sqlite.net so we need to use byte[] as a placeholder and do conversion to/from Guid when reading or writing from db

        [Ignore]        
        public Guid Id
        {
            // Reading an unset Id generates and stores a new Guid, giving each heartbeat a stable
            // key.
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

        /// <summary>
        /// DutyId is not nullable, so an unset heartbeat is stored against duty 0.
        /// </summary>
        private Int32 DutyId_private;

        [NotNull, Column("DutyId")]
            
        public Int32 DutyId
        {
            get { return DutyId_private; }
            set { SetProperty<System.Int32>(DutyId_private, value, val => DutyId_private = val, DutyId_PropertyName ); }
        }
        
        public static string DutyId_PropertyName = "DutyId";

        /// <summary>
        /// Stored as degrees times 1,000,000, giving 6 decimal places.
        /// </summary>
        [Column("GPSLatitude")]
            
        public long? GPSLatitude_raw { get; set; }   // Lat/Long is decimal type but sqlite.net doesn't handle this so we store as scaled int and then convert when reading or writing from db
            
        private static long _GPSLatitude_scale = (long)Math.Pow(10, 6);
        
        [Ignore]        
        public decimal? GPSLatitude
        {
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
        /// Floors toward negative infinity after scaling. For example, 59.9999999 becomes 59999999.
        /// </summary>
        public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude) {
            if (arg_GPSLatitude == null) return null;
            return (long)Math.Floor((double)(arg_GPSLatitude.Value * (decimal)_GPSLatitude_scale)); 
        }
        
        public static string GPSLatitude_PropertyName = "GPSLatitude";

        /// <summary>
        /// Stored as degrees times 1,000,000, giving 6 decimal places.
        /// </summary>
        [Column("GPSLongitude")]
            
        public long? GPSLongitude_raw { get; set; }   // Lat/Long is decimal type but sqlite.net doesn't handle this so we store as scaled int and then convert when reading or writing from db
            
        private static long _GPSLongitude_scale = (long)Math.Pow(10, 6);
        
        [Ignore]        
        public decimal? GPSLongitude
        {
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
        /// Floors toward negative infinity, so a negative longitude with more than 6 decimal places
        /// moves one step further from zero.
        /// </summary>
        public static long? GPSLongitude_ConvertToInt(decimal? arg_GPSLongitude) {
            if (arg_GPSLongitude == null) return null;
            return (long)Math.Floor((double)(arg_GPSLongitude.Value * (decimal)_GPSLongitude_scale)); 
        }
        
        public static string GPSLongitude_PropertyName = "GPSLongitude";

        [NotNull, Column("LastUpdated")]
            
        public string LastUpdated_raw { get; set; }   // DateTime is not a supported type for sqlite.net so we need to use string as a placeholder and do conversion to/from DateTime when reading or writing from db
            
        [Ignore]        
        public DateTime LastUpdated
        {
            // Reading an unset LastUpdated stamps it with the current local time and stores it.
            get { 
                if (LastUpdated_raw == null) {
                    return LastUpdated = DateTime.Now;
                } else {
                    return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture); 
                }
            }
            set { SetProperty<System.String>(this.LastUpdated_raw, LastUpdated_ConvertToString(value),
                    val => this.LastUpdated_raw = val,
                    LastUpdated_PropertyName ); }
        }
        
        /// <summary>
        /// Keeps millisecond precision and drops finer ticks and DateTimeKind.
        /// </summary>
        public static string LastUpdated_ConvertToString(DateTime date) {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture); 
        }
        
        public static string LastUpdated_PropertyName = "LastUpdated";

	    /// <summary>
	    /// Fields are joined by "|" with a trailing "|". Missing coordinates leave empty slots, and
	    /// reading Id or LastUpdated can assign generated values.
	    /// </summary>
	    public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(Id.ToString());
            sb.Append("|");
            sb.Append(DutyId.ToString());
            sb.Append("|");
            if (GPSLatitude.HasValue)
            sb.Append(GPSLatitude.ToString());
            sb.Append("|");
            if (GPSLongitude.HasValue)
            sb.Append(GPSLongitude.ToString());
            sb.Append("|");
            sb.Append(LastUpdated_ConvertToString(LastUpdated));
            sb.Append("|");
            
            return sb.ToString();
        }
	}
#pragma warning restore 1591
}
