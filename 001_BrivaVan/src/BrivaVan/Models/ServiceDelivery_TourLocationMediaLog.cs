/*
 * Maps one row of the ServiceDelivery_TourLocationMediaLog SQLite table: a Guid key, an optional
 * LocationLogId Guid, an integer FileType and two required text names. Guids are stored as 16-byte
 * arrays through static converters. Every setter passes the old value, the new value, a raw setter
 * and the property name to the base SetProperty, and ToString joins the five columns into one
 * pipe-terminated line.
 */
using System;
using System.Text;

namespace BrivaVan.Models {
	[SQLite.TableAttribute("ServiceDelivery_TourLocationMediaLog")]
	public class ServiceDelivery_TourLocationMediaLog : BaseModel {

		public ServiceDelivery_TourLocationMediaLog() {
			NotifyIfPropertiesChange = false;
		}
		[SQLite.PrimaryKey, SQLite.NotNull, SQLite.Column("Id")]
		public byte[] Id_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid Id {
			get {
				// A null Id is replaced by a new random Guid stored through the setter, so the
				// first read fixes the key.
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
		[SQLite.Column("LocationLogId")]
		public byte[] LocationLogId_raw {
			get; set;
		}
		[SQLite.Ignore]
		public System.Guid? LocationLogId {
			// Unlike Id, a missing LocationLogId reads as null and is never generated, so the link
			// stays optional.
			get {
				if (LocationLogId_raw == null) {
					return null;
				}
				return new System.Guid(LocationLogId_raw);
			}
			set {
				this.SetProperty(this.LocationLogId_raw, LocationLogId_ConvertToBytes(value), (val) => LocationLogId_raw = val, LocationLogId_PropertyName);
			}
		}
		public static string LocationLogId_PropertyName = "LocationLogId";
		/// <summary>
		/// Null becomes a null array, which the nullable column accepts. A value becomes the 16
		/// bytes of Guid.ToByteArray.
		/// </summary>
		public static byte[] LocationLogId_ConvertToBytes(System.Guid? guid) {
			if (!guid.HasValue) {
				return null;
			}
			return guid.Value.ToByteArray();
		}
		/// <summary>
		/// Plain int, so an unset FileType stores as 0.
		/// </summary>
		private int FileType_private;
		[SQLite.NotNull, SQLite.Column("FileType")]
		public int FileType {
			get {
				return this.FileType_private;
			}
			set {
				this.SetProperty(this.FileType_private, value, val => FileType_private = val, FileType_PropertyName);
			}
		}
		public static string FileType_PropertyName = "FileType";
		private string DisplayName_private;
		[SQLite.NotNull, SQLite.Column("DisplayName")]
		public string DisplayName {
			get {
				return this.DisplayName_private;
			}
			set {
				this.SetProperty(this.DisplayName_private, value, val => DisplayName_private = val, DisplayName_PropertyName);
			}
		}
		public static string DisplayName_PropertyName = "DisplayName";
		private string FileName_private;
		[SQLite.NotNull, SQLite.Column("FileName")]
		public string FileName {
			get {
				return this.FileName_private;
			}
			set {
				this.SetProperty(this.FileName_private, value, val => FileName_private = val, FileName_PropertyName);
			}
		}
		public static string FileName_PropertyName = "FileName";

		/// <summary>
		/// DisplayName and FileName are dereferenced without a null check, so both must be set
		/// before ToString is called or it throws NullReferenceException. An unset LocationLogId
		/// leaves its field empty.
		/// </summary>
		public override string ToString() {
			StringBuilder str = new StringBuilder();
			str.Append(Id.ToString());
			str.Append("|");
			if (LocationLogId.HasValue) {
				str.Append(LocationLogId.ToString());
			}
			str.Append("|");
			str.Append(FileType.ToString());
			str.Append("|");
			str.Append(DisplayName.ToString());
			str.Append("|");
			str.Append(FileName.ToString());
			str.Append("|");
			return str.ToString();
		}
	}
}
