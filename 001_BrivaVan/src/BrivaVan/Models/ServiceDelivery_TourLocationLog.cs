/*
 * Maps one row of the ServiceDelivery_TourLocationLog SQLite table to an object that puts typed
 * properties over raw column properties. Guids are stored as 16-byte arrays, LastUpdated as
 * invariant-culture text to the millisecond, and GPS values as nullable longs holding the value
 * times one million. Each typed getter decodes its raw value. Each setter encodes the new value
 * and passes the old value, the new value, a raw setter and the property name to the base
 * SetProperty. The Guid and LastUpdated getters fill a missing raw value on first read, so reading
 * can change the row, and ToString joins every decoded column into one pipe-delimited line.
 */
using System;
using System.Text;

namespace BrivaVan.Models {
	[SQLite.Table("ServiceDelivery_TourLocationLog")]
	public class ServiceDelivery_TourLocationLog : BaseModel {

		/// <summary>
		/// Every instance starts with the base NotifyIfPropertiesChange flag turned off.
		/// </summary>
		public ServiceDelivery_TourLocationLog() {
			NotifyIfPropertiesChange = false;
		}
		/// <summary>
		/// Primary key column holding Guid.ToByteArray output, so the bytes follow the Guid's
		/// internal layout, not the order of its hyphenated text.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("Id")]
		public byte[] Id_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid Id {
			// A null raw value is replaced by a new random Guid written through the setter, so the
			// first read of an unsaved row fixes its key and later reads return the same Guid. A
			// raw array that is not 16 bytes long makes the Guid constructor throw.
			get {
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
		/// <summary>
		/// Produces the exact bytes Id_raw stores, so any byte comparison against the column needs
		/// this same encoding.
		/// </summary>
		public static byte[] Id_ConvertToBytes(System.Guid guid) {
			return guid.ToByteArray();
		}
		[SQLite.NotNull, SQLite.Column("TourDefinitionLocationId")]
		public byte[] TourDefinitionLocationId_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid TourDefinitionLocationId {
			// An unset TourDefinitionLocationId never reads as Guid.Empty: as with Id, the getter
			// generates a random Guid and stores it.
			get {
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
			// Same lazy rule: reading TourId before it is set stores a random Guid in TourId_raw.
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
		/// Plain int backing field, so an unset DutyId reads and stores as 0.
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
				// A null raw value is filled with DateTime.Now. This first read returns Now at
				// full precision, while each later read parses the stored text and so loses the
				// sub-millisecond ticks.
				if (LastUpdated_raw == null) {
					return LastUpdated = System.DateTime.Now;
				}
				// Parsing with the invariant culture matches the format used for writing. The text
				// carries no zone, so the result has DateTimeKind.Unspecified.
				return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set {
				this.SetProperty(this.LastUpdated_raw, LastUpdated_ConvertToString(value), (val) => LastUpdated_raw = val, LastUpdated_PropertyName);
			}
		}
		public static string LastUpdated_PropertyName = "LastUpdated";
		public static string LastUpdated_ConvertToString(System.DateTime date) {
			// For example, a time of 08:05:09.1234567 is written as 08:05:09.123, and HH keeps the
			// 24-hour clock, so afternoon times stay distinct from morning ones.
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
		/// Math.Pow gives 1000000.0, which casts exactly to 1,000,000; the getter and
		/// GPSLatitude_ConvertToInt share this fixed-point factor.
		/// </summary>
		static long _GPSLatitude_scale = (long)System.Math.Pow(10, 6);
		[SQLite.Ignore]
		public decimal? GPSLatitude {
			get {
				// Decimal division restores six decimal places exactly, e.g. a raw 52370215 reads
				// back as 52.370215.
				return GPSLatitude_raw == null ? null : (decimal?)((decimal)GPSLatitude_raw.Value / _GPSLatitude_scale);
			}
			set {
				this.SetProperty(this.GPSLatitude_raw, GPSLatitude_ConvertToInt(value), (val) => GPSLatitude_raw = val, GPSLatitude_PropertyName);
			}
		}
		public static string GPSLatitude_PropertyName = "GPSLatitude";
		public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude) {
			// Scales, converts to double and floors toward negative infinity. So 52.3702157 stores
			// as 52370215, while -4.8951234 stores as -4895124 and reads back as -4.895124.
			return !arg_GPSLatitude.HasValue ? null : (long?)Math.Floor((double)(arg_GPSLatitude.Value * _GPSLatitude_scale));
		}
		[SQLite.Column("GPSLongitude")]
		public long? GPSLongitude_raw {
			get; set;
		}
		/// <summary>
		/// Longitude uses the same one-million scale and the same flooring as latitude.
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
		/// Nullable with no NotNull on its column, so an unset value stays null and its ToString
		/// field is left empty.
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
		/// These four text columns are plain nullable strings with no conversion. They are the
		/// columns this class maps beyond ServiceDelivery_TourLocationLogV213.
		/// </summary>
		private string TourLocationName_private;
		[SQLite.Column("TourLocationName")]
		public string TourLocationName {
			get {
				return this.TourLocationName_private;
			}
			set {
				this.SetProperty(this.TourLocationName_private, value, val => TourLocationName_private = val, TourLocationName_PropertyName);
			}
		}
		public static string TourLocationName_PropertyName = "TourLocationName";
		private string TourLocationPath_private;
		[SQLite.Column("TourLocationPath")]
		public string TourLocationPath {
			get {
				return this.TourLocationPath_private;
			}
			set {
				this.SetProperty(this.TourLocationPath_private, value, val => TourLocationPath_private = val, TourLocationPath_PropertyName);
			}
		}
		public static string TourLocationPath_PropertyName = "TourLocationPath";
		private string TourLocationType_private;
		[SQLite.Column("TourLocationType")]
		public string TourLocationType {
			get {
				return this.TourLocationType_private;
			}
			set {
				this.SetProperty(this.TourLocationType_private, value, val => TourLocationType_private = val, TourLocationType_PropertyName);
			}
		}
		public static string TourLocationType_PropertyName = "TourLocationType";
		private string TourLocationTagType_private;
		[SQLite.Column("TourLocationTagType")]
		public string TourLocationTagType {
			get {
				return this.TourLocationTagType_private;
			}
			set {
				this.SetProperty(this.TourLocationTagType_private, value, val => TourLocationTagType_private = val, TourLocationTagType_PropertyName);
			}
		}
		public static string TourLocationTagType_PropertyName = "TourLocationTagType";

		/// <summary>
		/// Writes the fifteen columns in declaration order, each followed by a pipe, so the line
		/// ends in a pipe and a null field leaves two adjacent pipes. Reading the Guids or
		/// LastUpdated here can generate and store values on a row where they were unset.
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
			// Uses the storage formatter, so the timestamp is culture-independent and precise to
			// the millisecond.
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
			// decimal.ToString uses the current culture here, so the decimal separator can differ
			// from machine to machine.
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
			if (TourLocationName != null) {
				str.Append(TourLocationName.ToString());
			}
			str.Append("|");
			if (TourLocationPath != null) {
				str.Append(TourLocationPath.ToString());
			}
			str.Append("|");
			if (TourLocationType != null) {
				str.Append(TourLocationType.ToString());
			}
			str.Append("|");
			if (TourLocationTagType != null) {
				str.Append(TourLocationTagType.ToString());
			}
			str.Append("|");
			return str.ToString();
		}
	}
}
