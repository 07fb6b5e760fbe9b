/*
 * Maps one row of the SQLite table ServiceDelivery_IncidentLogs to a model whose typed properties
 * sit over storage-friendly raw columns. Guid keys are kept as 16-byte blobs, the timestamp as
 * fixed-format text and the GPS coordinates as integers scaled by one million. Each typed getter
 * decodes its raw column, and each setter encodes through a static ConvertTo method and hands the
 * result to the inherited SetProperty. Plain columns keep their value in a private field behind
 * the same SetProperty call. ToString reads the typed getters, so it decodes every raw column
 * again and can create missing keys as a side effect.
 */
using System;
using SQLite;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace BrivaVan.Models
{
	/// <summary>
	/// Incident Logs (Incident History)
	/// </summary>
	[Table("ServiceDelivery_IncidentLogs")]  
	public class ServiceDelivery_IncidentLogs : BaseModel
	{
		/// <summary>
		/// Runs before any property is assigned, so the flag is already false by the time any
		/// setter below calls SetProperty.
		/// </summary>
		public ServiceDelivery_IncidentLogs()
		{
			NotifyIfPropertiesChange = false;
		}

		/// <summary>
		/// Name passed to SetProperty by the Id setter; it matches the Column name given to Id_raw.
		/// </summary>
		public static string Id_PropertyName = "Id" ;
		/// <summary>
		/// Primary key holding Guid.ToByteArray output; the Id getter needs exactly 16 bytes here,
		/// because the Guid constructor throws on any other length.
		/// </summary>
		[PrimaryKey, NotNull, Column("Id")]
		public byte[] Id_raw {get;set;}
		
		[Ignore]
		public Guid Id {  
			get { 
				// A missing key is filled with a fresh Guid: the assignment runs the setter, which
				// sends the bytes to SetProperty, and the value of the assignment is the new Guid
				// itself, so this read returns it.
				if (Id_raw == null) { return (Id = Guid.NewGuid()); }
				// new Guid(bytes) undoes the mixed byte order that ToByteArray uses, so a Guid
				// written by the setter reads back unchanged.
				return new Guid (Id_raw);
			} 
			set { SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);} 
		}

		public static byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray ();
		}

		public static string IncidentId_PropertyName = "IncidentId" ;
		[NotNull, Column("IncidentId")]
		public byte[] IncidentId_raw {get;set;}
		
		[Ignore]
		public Guid IncidentId {  
			get { 
				// Same fill-on-read as Id: IncidentId is NotNull, so a row read before it is set
				// gets a random Guid rather than an empty one.
				if (IncidentId_raw == null) { return (IncidentId = Guid.NewGuid()); }
				return new Guid (IncidentId_raw);
			} 
			set { SetProperty(IncidentId_raw, IncidentId_ConvertToBytes(value), val => IncidentId_raw = val, IncidentId_PropertyName);} 
		}

		public static byte[] IncidentId_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray ();
		}

		public static string LastUpdated_PropertyName = "LastUpdated" ;
		[NotNull, Column("LastUpdated")]
		public string LastUpdated_raw {get;set;}
		
		[Ignore]
		public DateTime LastUpdated {  
			get { 
				// With no stored text, the getter passes the local DateTime.Now to the setter and
				// returns it.
				if (LastUpdated_raw == null) { return (LastUpdated = DateTime.Now); }
				// Parses the text written by LastUpdated_ConvertToString; no Kind or offset is
				// stored, so a value set as UTC reads back as Unspecified.
				return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
			} 
			set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), val => LastUpdated_raw = val, LastUpdated_PropertyName);} 
		}
		
		public static string LastUpdated_ConvertToString(DateTime date)
		{
			// Keeps milliseconds only: "fff" truncates rather than rounds, so a value read back
			// can be up to just under one millisecond earlier than the one set.
			return (date).ToString ("yyyy-MM-dd HH:mm:ss.fff");
		}

		public static string Comments_PropertyName = "Comments" ;
		private string Comments_private ;
		[Column("Comments")]
		public string Comments { 
			get { return Comments_private; }
			set { SetProperty (Comments_private, value, val => Comments_private = val, Comments_PropertyName); }
		}

		public static string StatusId_PropertyName = "StatusId" ;
		private int StatusId_private ;
		[NotNull, Column("StatusId")]
		public int StatusId { 
			get { return StatusId_private; }
			set { SetProperty (StatusId_private, value, val => StatusId_private = val, StatusId_PropertyName); }
		}

		public static string EmployeeId_PropertyName = "EmployeeId" ;
		private Nullable<int> EmployeeId_private ;
		[Column("EmployeeId")]
		public Nullable<int> EmployeeId { 
			get { return EmployeeId_private; }
			set { SetProperty (EmployeeId_private, value, val => EmployeeId_private = val, EmployeeId_PropertyName); }
		}

		public static string UserId_PropertyName = "UserId" ;
		private Nullable<int> UserId_private ;
		[Column("UserId")]
		public Nullable<int> UserId { 
			get { return UserId_private; }
			set { SetProperty (UserId_private, value, val => UserId_private = val, UserId_PropertyName); }
		}

		public static string GPSLatitude_PropertyName = "GPSLatitude" ;
		/// <summary>
		/// Scale of this property is 6 decimal places. This is the value that is stored.
		/// </summary>
		[Column("GPSLatitude")]
		public Nullable<Int64> GPSLatitude_raw {get;set;}
		
		/// <summary>
		/// Only use this property when working in your app. It stores the value to and from the Raw property.
		/// Not stored in your database and therefore ignored.
		/// </summary>
		[Ignore]
		public Nullable<decimal> GPSLatitude {  
			get { 
				// Null raw means no coordinate; it stays null rather than defaulting to zero.
				if (GPSLatitude_raw == null) { return null; }
				// Divides by the scale of 1,000,000: a stored 51507456 reads as 51.507456.
				return ((decimal)GPSLatitude_raw.Value) / _GPSLatitude_scale;
			} 
			set { SetProperty(GPSLatitude_raw, GPSLatitude_ConvertToInt(value), val => GPSLatitude_raw = val, GPSLatitude_PropertyName); } 
		}
		
		/// <summary>
		/// (long)Math.Pow(10, 6) is 1,000,000, matching the six decimal places noted on
		/// GPSLatitude_raw.
		/// </summary>
		private static long _GPSLatitude_scale = (long)Math.Pow(10, 6);
		
		public static Nullable<Int64> GPSLatitude_ConvertToInt(Nullable<decimal> arg_GPSLatitude)
		{
			if (arg_GPSLatitude.HasValue == false) { return null; }
			// Multiplies, converts to double and floors, so digits past the sixth are cut toward
			// negative infinity: 51.5074567 gives 51507456, while -0.1275001 gives -127501 and
			// reads back as -0.127501.
			return (Int64)Math.Floor((double)(arg_GPSLatitude.Value * _GPSLatitude_scale));
		}

		public static string GPSLongitude_PropertyName = "GPSLongitude" ;
		/// <summary>
		/// Scale of this property is 6 decimal places. This is the value that is stored.
		/// </summary>
		[Column("GPSLongitude")]
		public Nullable<Int64> GPSLongitude_raw {get;set;}
		
		/// <summary>
		/// Only use this property when working in your app. It stores the value to and from the Raw property.
		/// Not stored in your database and therefore ignored.
		/// </summary>
		[Ignore]
		public Nullable<decimal> GPSLongitude {  
			get { 
				if (GPSLongitude_raw == null) { return null; }
				return ((decimal)GPSLongitude_raw.Value) / _GPSLongitude_scale;
			} 
			set { SetProperty(GPSLongitude_raw, GPSLongitude_ConvertToInt(value), val => GPSLongitude_raw = val, GPSLongitude_PropertyName); } 
		}
		
		private static long _GPSLongitude_scale = (long)Math.Pow(10, 6);
		
		public static Nullable<Int64> GPSLongitude_ConvertToInt(Nullable<decimal> arg_GPSLongitude)
		{
			if (arg_GPSLongitude.HasValue == false) { return null; }
			// Same floor-based scaling as GPSLatitude_ConvertToInt; a negative longitude with a
			// seventh digit moves one millionth further from zero.
			return (Int64)Math.Floor((double)(arg_GPSLongitude.Value * _GPSLongitude_scale));
		}
		
		public override string ToString()
		{
		    StringBuilder returnValue = new StringBuilder();
		    
		    // Builds one pipe-terminated field per column, nine in all, and leaves a field empty
		    // when its value is null; reading Id or IncidentId here passes a new Guid to the
		    // setter if the raw bytes are missing.
		    returnValue.Append(Id.ToString());
            returnValue.Append("|");
            returnValue.Append(IncidentId.ToString());
            returnValue.Append("|");
            // LastUpdated is formatted with the same pattern used for storage, so this field
            // matches LastUpdated_raw when that is set.
            returnValue.Append(LastUpdated_ConvertToString(LastUpdated));
            returnValue.Append("|");
            if (Comments != null) { returnValue.Append(Comments.ToString()); }
            returnValue.Append("|");
            returnValue.Append(StatusId.ToString());
            returnValue.Append("|");
            if (EmployeeId.HasValue) { returnValue.Append(EmployeeId.ToString()); }
            returnValue.Append("|");
            if (UserId.HasValue) { returnValue.Append(UserId.ToString()); }
            returnValue.Append("|");
            if (GPSLatitude.HasValue) { returnValue.Append(GPSLatitude.ToString()); }
            returnValue.Append("|");
            if (GPSLongitude.HasValue) { returnValue.Append(GPSLongitude.ToString()); }
            returnValue.Append("|");
		    return returnValue.ToString();
		}
	}
}
