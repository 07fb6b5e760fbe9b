namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;
    using System;

    /// <summary>
    /// A site location with an optional parent, a type, a GPS position and a tag. The Guid primary
    /// key is stored as bytes.
    /// </summary>
    [Table("ServiceDelivery_Location")]
	public class ServiceDelivery_Location : BaseModel {

		#region Fields

		

		private int SiteId_private;
		
		private string Name_private;
		
		private int? TypeId_private;
		
		private string Notes_private;
		
		// This is the viewmodel decimal type. A decimal type is used because usually
		// latitude/longitude are represeted as a decimal in most .NET programs. It
		// is stored as an integer in SQLite, but use this decimal property wherever
		// possible for generic purpose and compatibility.
		private const long _GPSLatitude_scale = (long)1000000; //10^6;
		
		// This is the viewmodel decimal type. A decimal type is used because usually
		// latitude/longitude are represeted as a decimal in most .NET programs. It
		// is stored as an integer in SQLite, but use this decimal property wherever
		// possible for generic purpose and compatibility.
		private const long _GPSLongitude_scale = (long)1000000; //10^6;
		
		private int? TagTypeId_private;
		
		private string TagCode_private;
		
		private bool TourPoint_private;
		
		private bool Inactive_private;
		#endregion


		public ServiceDelivery_Location():base()
		{
			NotifyIfPropertiesChange = false;
		}

		#region Properties



		[PrimaryKey]
		[NotNull]
		
		[Column("Id")]
		public byte[] Id_raw { get; set; }
		
		[Ignore]
		public System.Guid Id {
			get{
				// Reading Id while the raw bytes are null makes a new Guid and stores it through
				// the setter. A fresh record therefore gets its key on the first read, and every
				// later read returns that same value.
				if (Id_raw == null) return Id = System.Guid.NewGuid();
				else return new System.Guid((byte[]) Id_raw);				}
			set {
				SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);
			}
		}

		/// <summary>
		/// The setter stores the bytes from this method and the getter turns them back with new
		/// Guid(byte[]), so both sides must use the same byte layout.
		/// </summary>
		public static byte[] Id_ConvertToBytes(System.Guid guid)
			{	
				return guid.ToByteArray();
			}
		
		[Column("ParentId")]
		public byte[] ParentId_raw { get; set; }
		
		[Ignore]
		public System.Guid? ParentId {
			get{
				if (ParentId_raw == null) return null;
				else return new System.Guid((byte[]) ParentId_raw);				}
			set {
				SetProperty(ParentId_raw, ParentId_ConvertToBytes(value), val => ParentId_raw = val, ParentId_PropertyName);
			}
		}

		public static byte[] ParentId_ConvertToBytes(System.Guid? guid)
			{
				if (guid == null) return null;
				else return guid.Value.ToByteArray();
			}
		
		[NotNull]
		[Column("SiteId")]		
		public int SiteId {
			get {return SiteId_private;}
			set {
				SetProperty(SiteId_private, value, val => SiteId_private = val, SiteId_PropertyName);
			}
		}

		[NotNull]
		[Column("Name")]		
		public string Name {
			get {return Name_private;}
			set {
				SetProperty(Name_private, value, val => Name_private = val, Name_PropertyName);
			}
		}

		
		
		[Column("TypeId")]		
		public int? TypeId {
			get {return TypeId_private;}
			set {
				SetProperty(TypeId_private, value, val => TypeId_private = val, TypeId_PropertyName);
			}
		}

		
		
		[Column("Notes")]		
		public string Notes {
			get {return Notes_private;}
			set {
				SetProperty(Notes_private, value, val => Notes_private = val, Notes_PropertyName);
			}
		}

		
		[Column("GPSLatitude")]		
		// This is the raw int value (10^6) from the db. It is preceded by underscore raw (_raw),
		// which indicates that it should normalized by dividing by 10^6 before use.
		// The underscore raw properties are not preceded semantically - because the decimal type
		// is the proper high-level type. The decimal type is not saved into the SQLite database, but the
		// raw value is the equivalent value in the database.
		public long? GPSLatitude_raw { get; set; }
		
		
		[Ignore]
		public decimal? GPSLatitude {
			// Converts raw int to decimal viewmodel value.
			get{if (GPSLatitude_raw == null) return null;
				else { return (decimal)GPSLatitude_raw / (decimal)_GPSLatitude_scale; } }
			set { SetProperty(GPSLatitude_raw, GPSLatitude_ConvertToInt(value), val => GPSLatitude_raw = val, GPSLatitude_PropertyName);
			}
		}

			/// <summary>
			/// The value is floored to whole millionths, so any digits past the sixth decimal are
			/// lost. For example, 51.5074567 becomes 51507456, and reading it back gives 51.507456.
			/// Negative values round down, so -0.0000005 becomes -1.
			/// </summary>
			public static long? GPSLatitude_ConvertToInt(decimal? arg_GPSLatitude)
			{
				// Converts decimal viewmodel value to int for SQLite.
				if (arg_GPSLatitude == null) return null;
				else return (long?) Math.Floor((double) (arg_GPSLatitude * _GPSLatitude_scale));
			}
		
		[Column("GPSLongitude")]		
		// This is the raw int value (10^6) from the db. It is preceded by underscore raw (_raw),
		// which indicates that it should normalized by dividing by 10^6 before use.
		// The underscore raw properties are not preceded semantically - because the decimal type
		// is the proper high-level type. The decimal type is not saved into the SQLite database, but the
		// raw value is the equivalent value in the database.
		public long? GPSLongitude_raw { get; set; }
		
		
		[Ignore]
		public decimal? GPSLongitude {
			// Converts raw int to decimal viewmodel value.
			get{if (GPSLongitude_raw == null) return null;
				else { return (decimal)GPSLongitude_raw / (decimal)_GPSLongitude_scale; } }
			set { SetProperty(GPSLongitude_raw, GPSLongitude_ConvertToInt(value), val => GPSLongitude_raw = val, GPSLongitude_PropertyName);
			}
		}

			/// <summary>
			/// Same rounding as latitude: the value is floored at the sixth decimal. For example,
			/// -0.1234567 becomes -123457, which reads back as -0.123457.
			/// </summary>
			public static long? GPSLongitude_ConvertToInt(decimal? arg_GPSLongitude)
			{
				// Converts decimal viewmodel value to int for SQLite.
				if (arg_GPSLongitude == null) return null;
				else return (long?) Math.Floor((double) (arg_GPSLongitude * _GPSLongitude_scale));
			}
		
		
		[Column("TagTypeId")]		
		public int? TagTypeId {
			get {return TagTypeId_private;}
			set {
				SetProperty(TagTypeId_private, value, val => TagTypeId_private = val, TagTypeId_PropertyName);
			}
		}

		
		
		[Column("TagCode")]		
		public string TagCode {
			get {return TagCode_private;}
			set {
				SetProperty(TagCode_private, value, val => TagCode_private = val, TagCode_PropertyName);
			}
		}

		
		[NotNull]
		[Column("TourPoint")]		
		public bool TourPoint {
			get {return TourPoint_private;}
			set {
				SetProperty(TourPoint_private, value, val => TourPoint_private = val, TourPoint_PropertyName);
			}
		}

		
		[NotNull]
		[Column("Inactive")]		
		public bool Inactive {
			get {return Inactive_private;}
			set {
				SetProperty(Inactive_private, value, val => Inactive_private = val, Inactive_PropertyName);
			}
		}

		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string ParentId_PropertyName = "ParentId";
		public static string SiteId_PropertyName = "SiteId";
		public static string Name_PropertyName = "Name";
		public static string TypeId_PropertyName = "TypeId";
		public static string Notes_PropertyName = "Notes";
		public static string GPSLatitude_PropertyName = "GPSLatitude";
		public static string GPSLongitude_PropertyName = "GPSLongitude";
		public static string TagTypeId_PropertyName = "TagTypeId";
		public static string TagCode_PropertyName = "TagCode";
		public static string TourPoint_PropertyName = "TourPoint";
		public static string Inactive_PropertyName = "Inactive";

		#endregion // property name constants
	
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			// Id is a non-null Guid and reading it may generate one, so printing a new record can
			// assign its key.
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((ParentId == null) ? "" : ParentId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((SiteId == null) ? "null" : SiteId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Name == null) ? "" : Name.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((TypeId == null) ? "" : TypeId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Notes == null) ? "" : Notes.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((GPSLatitude == null) ? "" : GPSLatitude.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((GPSLongitude == null) ? "" : GPSLongitude.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((TagTypeId == null) ? "" : TagTypeId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((TagCode == null) ? "" : TagCode.ToString()));

			aStringBuilder.Append("|");
			// bool can never be null, so the text is always True or False.
			aStringBuilder.Append(((TourPoint == null) ? "null" : TourPoint.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Inactive == null) ? "null" : Inactive.ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
