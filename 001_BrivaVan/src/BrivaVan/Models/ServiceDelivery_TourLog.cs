/*
 * Maps one ServiceDelivery_TourLog row, whose primary key is a Guid kept as a byte blob rather
 * than an auto-incremented integer. Guid, DateTime and GPS properties are ignored by sqlite-net
 * and convert on every access to the persisted _raw columns: blobs for Guids, invariant-culture
 * text for LastUpdated, and scaled long integers for the coordinates. Getters for missing Guids
 * and timestamps generate a value and push it through the setter, while missing coordinates stay
 * null. Setters route the converted value through BaseModel.SetProperty, and ToString joins
 * everything with pipes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SQLite;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Models
{
    [global::SQLite.Table("ServiceDelivery_TourLog")]
    public class ServiceDelivery_TourLog : BaseModel
    {
        #region Constructors

        public ServiceDelivery_TourLog() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

		/// <summary>
		/// Primary key column holding the 16 bytes from Guid.ToByteArray. It has no AutoIncrement,
		/// so the database does not assign it; the value comes from the Id setter or from the Id
		/// getter's fallback.
		/// </summary>
		[global::SQLite.PrimaryKey]
        [global::SQLite.NotNull]
        [global::SQLite.Column("Id")]
        public byte[] Id_raw { get; set; } 

        public static string Id_PropertyName = "Id";

        [global::SQLite.Ignore]
        public Guid Id 
        { 
            get
            {
                // A null blob makes the getter create a random Guid and assign it via the setter,
                // so the first read on a fresh record picks its key.
                if (Id_raw == null)
                    return Id = System.Guid.NewGuid();

                return new Guid(Id_raw);
            }
            set
            {
                SetProperty(Id_raw, Id_ConvertToBytes(value), (val) => Id_raw = val, Id_PropertyName);
            }
        }

        public static byte[] Id_ConvertToBytes(Guid guid)
        {
            return guid.ToByteArray();
        }
        
        
        /// <summary>
        /// Uses the same blob encoding as Id. A null TourId_raw is likewise replaced by a random
        /// Guid on first read, not by any lookup.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("TourId")]
        public byte[] TourId_raw { get; set; } 

        public static string TourId_PropertyName = "TourId";

        [global::SQLite.Ignore]
        public Guid TourId 
        { 
            get
            {
                if (TourId_raw == null)
                    return TourId = System.Guid.NewGuid();

                return new Guid(TourId_raw);
            }
            set
            {
                SetProperty(TourId_raw, TourId_ConvertToBytes(value), (val) => TourId_raw = val, TourId_PropertyName);
            }
        }

        public static byte[] TourId_ConvertToBytes(Guid guid)
        {
            return guid.ToByteArray();
        }
        
        
        private int StateId_private;

        public static string StateId_PropertyName = "StateId";

        [global::SQLite.NotNull]
        [global::SQLite.Column("StateId")]
        public int StateId 
        { 
            get
            {
                return StateId_private;
            }
            set
            {
                SetProperty(StateId_private, value, (val) => StateId_private = val, StateId_PropertyName);
            }
        }

        
        /// <summary>
        /// Stored as text in the yyyy-MM-dd HH:mm:ss.fff shape on a 24-hour clock. Ticks below one
        /// millisecond and the DateTimeKind of an assigned value are not kept.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("LastUpdated")]
        public string LastUpdated_raw { get; set; } 

        public static string LastUpdated_PropertyName = "LastUpdated";

        [global::SQLite.Ignore]
        public DateTime LastUpdated 
        { 
            get
            {
                // When no text is stored, DateTime.Now is assigned and returned. That first return
                // keeps full precision, while later reads parse back the text truncated to
                // milliseconds.
                if (LastUpdated_raw == null)
                    return LastUpdated = System.DateTime.Now;

                // Parsing uses the invariant culture to match LastUpdated_ConvertToString, and the
                // result has DateTimeKind.Unspecified. Text in an unparseable shape throws
                // FormatException.
                return System.DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), (val) => LastUpdated_raw = val, LastUpdated_PropertyName);
            }
        }

        public static string LastUpdated_ConvertToString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        
        
        [global::SQLite.Column("GPSLatitude")]
        public long? GPSLatitude_raw { get; set; } 

        /// <summary>
        /// A scale of one million, so coordinates are stored as whole millionths.
        /// </summary>
        static long _GPSLatitude_scale = (long)Math.Pow(10, 6);
        public static string GPSLatitude_PropertyName = "GPSLatitude";

        [global::SQLite.Ignore]
        public decimal? GPSLatitude 
        { 
            get
            {
                if (GPSLatitude_raw == null)
                    return null;

                // Example: a stored 51507400 divides by 1000000 to 51.5074. The division is done
                // in decimal, so it adds no floating-point error.
                return GPSLatitude_raw.Value / (decimal)_GPSLatitude_scale;
            }
            set
            {
                SetProperty(GPSLatitude_raw, GPSLatitude_ConvertToInt(value), (val) => GPSLatitude_raw = val, GPSLatitude_PropertyName);
            }
        }

        public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude)
        {
            if (arg_GPSLatitude == null)
                return null;

            // Multiplies by the scale, converts to double and floors, so digits past the sixth are
            // dropped toward negative infinity. For example, 12.3456789 becomes 12345678, and
            // -0.1234567 becomes -123457, which reads back as -0.123457.
            return (long)Math.Floor((double)(arg_GPSLatitude.Value * (decimal)_GPSLatitude_scale));
        }
        
        
        [global::SQLite.Column("GPSLongitude")]
        public long? GPSLongitude_raw { get; set; } 

        static long _GPSLongitude_scale = (long)Math.Pow(10, 6);
        public static string GPSLongitude_PropertyName = "GPSLongitude";

        [global::SQLite.Ignore]
        public decimal? GPSLongitude 
        { 
            get
            {
                if (GPSLongitude_raw == null)
                    return null;

                return GPSLongitude_raw.Value / (decimal)_GPSLongitude_scale;
            }
            set
            {
                SetProperty(GPSLongitude_raw, GPSLongitude_ConvertToInt(value), (val) => GPSLongitude_raw = val, GPSLongitude_PropertyName);
            }
        }

        /// <summary>
        /// Follows the same rule as GPSLatitude_ConvertToInt: null passes through, and any other
        /// value becomes floor(value × 1000000).
        /// </summary>
        public static long? GPSLongitude_ConvertToInt(decimal? arg_GPSLongitude)
        {
            if (arg_GPSLongitude == null)
                return null;

            return (long)Math.Floor((double)(arg_GPSLongitude.Value * (decimal)_GPSLongitude_scale));
        }
        
        
		#endregion

        #region Methods

        /// <summary>
        /// Id, TourId and LastUpdated are read through their getters, so ToString can generate
        /// values on an unsaved record. The timestamp prints in its stored text form. Null
        /// coordinates leave empty slots, and present ones use decimal.ToString with the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Id.ToString());

            builder.Append("|");

            builder.Append(TourId.ToString());

            builder.Append("|");

            builder.Append(StateId.ToString());

            builder.Append("|");

            builder.Append(LastUpdated_ConvertToString(LastUpdated).ToString());

            builder.Append("|");

            if (GPSLatitude  != null)
                builder.Append(GPSLatitude .ToString());

            builder.Append("|");

            if (GPSLongitude  != null)
                builder.Append(GPSLongitude .ToString());

            builder.Append("|");


            return builder.ToString();
        }

        #endregion
    }
}
