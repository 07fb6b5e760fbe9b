/*
 * Maps the same ServiceDelivery_TourLocationLog table as ServiceDelivery_TourLocationLog, but only
 * the columns from Id through FailureReasonId; the four TourLocation text columns are absent. The
 * encodings match: Guids as 16-byte arrays, LastUpdated as invariant yyyy-MM-dd HH:mm:ss.fff text,
 * and GPS values as longs scaled by one million. Each setter passes the old value, the new value,
 * a raw setter and the name to the base SetProperty. Reading an unset Guid or LastUpdated
 * generates a value and stores it, and ToString emits eleven pipe-terminated fields.
 */
using System;
using System.Text;

namespace BrivaVan.Models {
	/// <summary>
	/// The table name equals that of ServiceDelivery_TourLocationLog, but this class reads and sets
	/// none of the TourLocation columns.
	/// </summary>
	[SQLite.Table("ServiceDelivery_TourLocationLog")]
	public class ServiceDelivery_TourLocationLogV213 : BaseModel {

		/// <summary>
		/// Every instance starts with the base NotifyIfPropertiesChange flag turned off.
		/// </summary>
		public ServiceDelivery_TourLocationLogV213() {
			NotifyIfPropertiesChange = false;
		}
		/// <summary>
		/// Primary key stored as Guid.ToByteArray output in the Guid's internal byte order.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("Id")]
		public byte[] Id_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid Id {
			get {
				// A null raw value becomes a new random Guid stored through the setter, so
				// repeated reads agree. A raw array that is not 16 bytes long makes the
				// constructor throw.
				if (Id_raw == null) {
					return Id = System.Guid.NewGuid();
				}
				return new System.Guid(Id_raw);
			}
			set {
				this.SetProperty(this.Id_raw, Id_ConvertToBytes(value), (val) => Id_raw = val, Id_PropertyName);
			}
		}
		public static string Id_PropertyName = "Id";
		public static byte[] Id_ConvertToBytes(System.Guid guid) {
			return guid.ToByteArray();
		}
		[SQLite.NotNull, SQLite.Column("TourDefinitionLocationId")]
		public byte[] TourDefinitionLocationId_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid TourDefinitionLocationId {
			get {
				// TourDefinitionLocationId and TourId likewise read as a newly stored random Guid
				// when unset, never as Guid.Empty.
				if (TourDefinitionLocationId_raw == null) {
					return TourDefinitionLocationId = System.Guid.NewGuid();
				}
				return new System.Guid(TourDefinitionLocationId_raw);
			}
			set {
				this.SetProperty(this.TourDefinitionLocationId_raw, TourDefinitionLocationId_ConvertToBytes(value), (val) => TourDefinitionLocationId_raw = val, TourDefinitionLocationId_PropertyName);
			}
		}
		public static string TourDefinitionLocationId_PropertyName = "TourDefinitionLocationId";
		public static byte[] TourDefinitionLocationId_ConvertToBytes(System.Guid guid) {
			return guid.ToByteArray();
		}
		[SQLite.NotNull, SQLite.Column("TourId")]
		public byte[] TourId_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid TourId {
			get {
				if (TourId_raw == null) {
					return TourId = System.Guid.NewGuid();
				}
				return new System.Guid(TourId_raw);
			}
			set {
				this.SetProperty(this.TourId_raw, TourId_ConvertToBytes(value), (val) => TourId_raw = val, TourId_PropertyName);
			}
		}
		public static string TourId_PropertyName = "TourId";
		public static byte[] TourId_ConvertToBytes(System.Guid guid) {
			return guid.ToByteArray();
		}
		/// <summary>
		/// An unset DutyId reads and stores as 0.
		/// </summary>
		private int DutyId_private;
		[SQLite.NotNull, SQLite.Column("DutyId")]
		public int DutyId {
			get {
				return this.DutyId_private;
			}
			set {
				this.SetProperty(this.DutyId_private, value, val => DutyId_private = val, DutyId_PropertyName);
			}
		}
		public static string DutyId_PropertyName = "DutyId";
		[SQLite.NotNull, SQLite.Column("LastUpdated")]
		public string LastUpdated_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.DateTime LastUpdated {
			get {
				// The first read on a null value returns DateTime.Now at full precision. Later
				// reads parse the stored text, so they are truncated to milliseconds and have
				// DateTimeKind.Unspecified.
				if (LastUpdated_raw == null) {
					return LastUpdated = System.DateTime.Now;
				}
				return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set {
				this.SetProperty(this.LastUpdated_raw, LastUpdated_ConvertToString(value), (val) => LastUpdated_raw = val, LastUpdated_PropertyName);
			}
		}
		public static string LastUpdated_PropertyName = "LastUpdated";
		public static string LastUpdated_ConvertToString(System.DateTime date) {
			// Invariant 24-hour format, e.g. a time of 08:05:09.1234567 becomes 08:05:09.123.
			return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}
		private bool Visited_private;
		[SQLite.NotNull, SQLite.Column("Visited")]
		public bool Visited {
			get {
				return this.Visited_private;
			}
			set {
				this.SetProperty(this.Visited_private, value, val => Visited_private = val, Visited_PropertyName);
			}
		}
		public static string Visited_PropertyName = "Visited";
		private string Comments_private;
		[SQLite.Column("Comments")]
		public string Comments {
			get {
				return this.Comments_private;
			}
			set {
				this.SetProperty(this.Comments_private, value, val => Comments_private = val, Comments_PropertyName);
			}
		}
		public static string Comments_PropertyName = "Comments";
		private bool TagScanned_private;
		[SQLite.NotNull, SQLite.Column("TagScanned")]
		public bool TagScanned {
			get {
				return this.TagScanned_private;
			}
			set {
				this.SetProperty(this.TagScanned_private, value, val => TagScanned_private = val, TagScanned_PropertyName);
			}
		}
		public static string TagScanned_PropertyName = "TagScanned";
		[SQLite.Column("GPSLatitude")]
		public long? GPSLatitude_raw {
			get; set;
		}
		/// <summary>
		/// Fixed-point factor of exactly 1,000,000, shared by the latitude getter and
		/// GPSLatitude_ConvertToInt.
		/// </summary>
		static long _GPSLatitude_scale = (long)System.Math.Pow(10, 6);
		[SQLite.Ignore]
		public decimal? GPSLatitude {
			get {
				// A raw 52370215 reads back as 52.370215 through exact decimal division.
				return GPSLatitude_raw == null ? null : (decimal?)((decimal)GPSLatitude_raw.Value / _GPSLatitude_scale);
			}
			set {
				this.SetProperty(this.GPSLatitude_raw, GPSLatitude_ConvertToInt(value), (val) => GPSLatitude_raw = val, GPSLatitude_PropertyName);
			}
		}
		public static string GPSLatitude_PropertyName = "GPSLatitude";
		public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude) {
			// Flooring works toward negative infinity: 52.3702157 stores as 52370215, but
			// -4.8951234 stores as -4895124.
			return !arg_GPSLatitude.HasValue ? null : (long?)Math.Floor((double)(arg_GPSLatitude.Value * _GPSLatitude_scale));
		}
		[SQLite.Column("GPSLongitude")]
		public long? GPSLongitude_raw {
			get; set;
		}
		/// <summary>
		/// Longitude uses the same one-million scale and the same flooring.
		/// </summary>
		static long _GPSLongitude_scale = (long)System.Math.Pow(10, 6);
		[SQLite.Ignore]
		public decimal? GPSLongitude {
			get {
				return GPSLongitude_raw == null ? null : (decimal?)((decimal)GPSLongitude_raw.Value / _GPSLongitude_scale);
			}
			set {
				this.SetProperty(this.GPSLongitude_raw, GPSLongitude_ConvertToInt(value), (val) => GPSLongitude_raw = val, GPSLongitude_PropertyName);
			}
		}
		public static string GPSLongitude_PropertyName = "GPSLongitude";
		public static long? GPSLongitude_ConvertToInt(decimal? arg_GPSLongitude) {
			return !arg_GPSLongitude.HasValue ? null : (long?)Math.Floor((double)(arg_GPSLongitude.Value * _GPSLongitude_scale));
		}
		/// <summary>
		/// Nullable column: an unset value stays null and leaves its ToString field empty.
		/// </summary>
		private int? FailureReasonId_private;
		[SQLite.Column("FailureReasonId")]
		public int? FailureReasonId {
			get {
				return this.FailureReasonId_private;
			}
			set {
				this.SetProperty(this.FailureReasonId_private, value, val => FailureReasonId_private = val, FailureReasonId_PropertyName);
			}
		}
		public static string FailureReasonId_PropertyName = "FailureReasonId";

		/// <summary>
		/// Fields follow declaration order, each with a trailing pipe. Decimals use the current
		/// culture, while LastUpdated goes through the invariant storage formatter. Reading the
		/// Guids or LastUpdated here can generate and store missing values.
		/// </summary>
		public override string ToString() {
			StringBuilder str = new StringBuilder();
			str.Append(Id.ToString());
			str.Append("|");
			str.Append(TourDefinitionLocationId.ToString());
			str.Append("|");
			str.Append(TourId.ToString());
			str.Append("|");
			str.Append(DutyId.ToString());
			str.Append("|");
			str.Append(LastUpdated_ConvertToString(LastUpdated));
			str.Append("|");
			str.Append(Visited.ToString());
			str.Append("|");
			if (Comments != null) {
				str.Append(Comments.ToString());
			}
			str.Append("|");
			str.Append(TagScanned.ToString());
			str.Append("|");
			if (GPSLatitude.HasValue) {
				str.Append(GPSLatitude.ToString());
			}
			str.Append("|");
			if (GPSLongitude.HasValue) {
				str.Append(GPSLongitude.ToString());
			}
			str.Append("|");
			if (FailureReasonId.HasValue) {
				str.Append(FailureReasonId.ToString());
			}
			str.Append("|");
			return str.ToString();
		}
	}
}
