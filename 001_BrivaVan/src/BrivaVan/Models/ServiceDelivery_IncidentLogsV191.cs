/*
 * Maps rows of the same ServiceDelivery_IncidentLogs table name as ServiceDelivery_IncidentLogs,
 * but declares only seven columns and no GPS coordinates. It follows the same scheme: Guid keys
 * are stored as 16-byte blobs, LastUpdated as fixed-format text, and the other columns in private
 * fields, with every setter passing through the inherited SetProperty. ToString yields seven
 * pipe-terminated fields in column order.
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
	public class ServiceDelivery_IncidentLogsV191 : BaseModel
	{
		public ServiceDelivery_IncidentLogsV191()
		{
			NotifyIfPropertiesChange = false;
		}

		public static string Id_PropertyName = "Id" ;
		/// <summary>
		/// Holds Guid.ToByteArray output; a length other than 16 makes the Id getter throw.
		/// </summary>
		[PrimaryKey, NotNull, Column("Id")]
		public byte[] Id_raw {get;set;}
		
		[Ignore]
		public Guid Id {  
			get { 
				// An unset key gets a new random Guid, which is passed through the setter and also
				// returned as the value of the assignment.
				if (Id_raw == null) { return (Id = Guid.NewGuid()); }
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
				// IncidentId is NotNull yet filled on read, so reading it on a fresh object
				// invents an incident key unless it was set first.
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
				if (LastUpdated_raw == null) { return (LastUpdated = DateTime.Now); }
				// Reads the text with the invariant culture; the stored form carries no time zone,
				// so the result's Kind is Unspecified.
				return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
			} 
			set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), val => LastUpdated_raw = val, LastUpdated_PropertyName);} 
		}
		
		public static string LastUpdated_ConvertToString(DateTime date)
		{
			// Milliseconds are truncated, not rounded, so a set followed by a get drops any
			// sub-millisecond ticks.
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
		/// <summary>
		/// A NotNull int with no nullable form: an unset status is 0.
		/// </summary>
		[NotNull, Column("StatusId")]
		public int StatusId { 
			get { return StatusId_private; }
			set { SetProperty (StatusId_private, value, val => StatusId_private = val, StatusId_PropertyName); }
		}

		public static string EmployeeId_PropertyName = "EmployeeId" ;
		private Nullable<int> EmployeeId_private ;
		/// <summary>
		/// EmployeeId and UserId are nullable, so ToString writes an empty field for them when they
		/// are unset.
		/// </summary>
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

		
		public override string ToString()
		{
		    // Reading Id, IncidentId or LastUpdated here can pass defaults to their setters when
		    // raw values are missing, so calling ToString may change the object.
		    StringBuilder returnValue = new StringBuilder();
		    
		    returnValue.Append(Id.ToString());
            returnValue.Append("|");
            returnValue.Append(IncidentId.ToString());
            returnValue.Append("|");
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
		    return returnValue.ToString();
		}
	}
}
