/*
 * Maps rows of ServiceDelivery_Incidents: integer columns such as SiteId and IncidentTypeId,
 * optional Guid columns TourId and LocationId, a fixed-format LastUpdated text column and several
 * plain text columns. As in the other models here, each typed property either wraps a private
 * field or decodes a raw column, and every setter goes through the inherited SetProperty with the
 * matching *_PropertyName string. The Guid primary key is created on first read when it is absent,
 * while the optional Guid columns keep null. ToString writes all fifteen columns in declaration
 * order as pipe-terminated fields.
 */
using System;
using SQLite;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace BrivaVan.Models
{
	/// <summary>
	/// Service Delivery Incidents - broadly noted as issues that require attendance or attention requests.
	/// </summary>
	[Table("ServiceDelivery_Incidents")]  
	public class ServiceDelivery_Incidents : BaseModel
	{
		public ServiceDelivery_Incidents()
		{
			NotifyIfPropertiesChange = false;
		}

		public static string Id_PropertyName = "Id" ;
		/// <summary>
		/// Holds Guid.ToByteArray output; the getter rejects any length other than 16 because the
		/// Guid constructor throws.
		/// </summary>
		[PrimaryKey, NotNull, Column("Id")]
		public byte[] Id_raw {get;set;}
		
		[Ignore]
		public Guid Id {  
			get { 
				// Reading Id on a new object assigns a fresh Guid through the setter and returns
				// it, so an incident that is never given an Id still gets one when it is first
				// read, for example by ToString.
				if (Id_raw == null) { return (Id = Guid.NewGuid()); }
				return new Guid (Id_raw);
			} 
			set { SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);} 
		}

		public static byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray ();
		}

		public static string DutyId_PropertyName = "DutyId" ;
		private Nullable<int> DutyId_private ;
		/// <summary>
		/// DutyId is optional, while SiteId below is NotNull and is 0 when never set.
		/// </summary>
		[Column("DutyId")]
		public Nullable<int> DutyId { 
			get { return DutyId_private; }
			set { SetProperty (DutyId_private, value, val => DutyId_private = val, DutyId_PropertyName); }
		}

		public static string SiteId_PropertyName = "SiteId" ;
		private int SiteId_private ;
		[NotNull, Column("SiteId")]
		public int SiteId { 
			get { return SiteId_private; }
			set { SetProperty (SiteId_private, value, val => SiteId_private = val, SiteId_PropertyName); }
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

		public static string IncidentTypeId_PropertyName = "IncidentTypeId" ;
		private int IncidentTypeId_private ;
		/// <summary>
		/// NotNull int: without an assignment, the row keeps IncidentTypeId 0.
		/// </summary>
		[NotNull, Column("IncidentTypeId")]
		public int IncidentTypeId { 
			get { return IncidentTypeId_private; }
			set { SetProperty (IncidentTypeId_private, value, val => IncidentTypeId_private = val, IncidentTypeId_PropertyName); }
		}

		public static string LastUpdated_PropertyName = "LastUpdated" ;
		[NotNull, Column("LastUpdated")]
		public string LastUpdated_raw {get;set;}
		
		[Ignore]
		public DateTime LastUpdated {  
			get { 
				// Falls back to the local DateTime.Now and passes it to the setter, so the NotNull
				// column is given a value once it is read.
				if (LastUpdated_raw == null) { return (LastUpdated = DateTime.Now); }
				// Parses with the invariant culture; no offset is stored, so the result has Kind
				// Unspecified.
				return DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
			} 
			set { SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), val => LastUpdated_raw = val, LastUpdated_PropertyName);} 
		}
		
		public static string LastUpdated_ConvertToString(DateTime date)
		{
			// Produces text with millisecond precision, truncated rather than rounded; the same
			// method formats the value in ToString.
			return (date).ToString ("yyyy-MM-dd HH:mm:ss.fff");
		}

		public static string Title_PropertyName = "Title" ;
		private string Title_private ;
		[Column("Title")]
		public string Title { 
			get { return Title_private; }
			set { SetProperty (Title_private, value, val => Title_private = val, Title_PropertyName); }
		}

		public static string TourId_PropertyName = "TourId" ;
		[Column("TourId")]
		public byte[] TourId_raw {get;set;}
		
		[Ignore]
		public Guid? TourId {  
			get { 
				// A null blob means no tour and reads back as null, not as a new Guid.
				if (TourId_raw == null) { return null; }
				return new Guid (TourId_raw);
			} 
			set { SetProperty(TourId_raw, TourId_ConvertToBytes(value), val => TourId_raw = val, TourId_PropertyName);} 
		}

		public static byte[] TourId_ConvertToBytes(Guid? guid)
		{
			// Null maps to a null blob, so TourId keeps its unset state through storage.
			if (guid == null) { return null; }
			return guid.Value.ToByteArray ();
		}

		public static string LocationId_PropertyName = "LocationId" ;
		[Column("LocationId")]
		public byte[] LocationId_raw {get;set;}
		
		[Ignore]
		public Guid? LocationId {  
			get { 
				// Same null handling as TourId; a non-null blob must be 16 bytes long.
				if (LocationId_raw == null) { return null; }
				return new Guid (LocationId_raw);
			} 
			set { SetProperty(LocationId_raw, LocationId_ConvertToBytes(value), val => LocationId_raw = val, LocationId_PropertyName);} 
		}

		public static byte[] LocationId_ConvertToBytes(Guid? guid)
		{
			if (guid == null) { return null; }
			return guid.Value.ToByteArray ();
		}

		public static string IncidentTypeName_PropertyName = "IncidentTypeName" ;
		private string IncidentTypeName_private ;
		/// <summary>
		/// This and the following text columns are nullable and carry no conversion; ToString
		/// leaves their field empty when they are null.
		/// </summary>
		[Column("IncidentTypeName")]
		public string IncidentTypeName { 
			get { return IncidentTypeName_private; }
			set { SetProperty (IncidentTypeName_private, value, val => IncidentTypeName_private = val, IncidentTypeName_PropertyName); }
		}

		public static string IncidentTypeDescription_PropertyName = "IncidentTypeDescription" ;
		private string IncidentTypeDescription_private ;
		[Column("IncidentTypeDescription")]
		public string IncidentTypeDescription { 
			get { return IncidentTypeDescription_private; }
			set { SetProperty (IncidentTypeDescription_private, value, val => IncidentTypeDescription_private = val, IncidentTypeDescription_PropertyName); }
		}

		public static string Status_PropertyName = "Status" ;
		private string Status_private ;
		/// <summary>
		/// Status is text here, unlike the int StatusId column of the incident log models.
		/// </summary>
		[Column("Status")]
		public string Status { 
			get { return Status_private; }
			set { SetProperty (Status_private, value, val => Status_private = val, Status_PropertyName); }
		}

		public static string LocationName_PropertyName = "LocationName" ;
		private string LocationName_private ;
		[Column("LocationName")]
		public string LocationName { 
			get { return LocationName_private; }
			set { SetProperty (LocationName_private, value, val => LocationName_private = val, LocationName_PropertyName); }
		}

		public static string LocationPath_PropertyName = "LocationPath" ;
		private string LocationPath_private ;
		[Column("LocationPath")]
		public string LocationPath { 
			get { return LocationPath_private; }
			set { SetProperty (LocationPath_private, value, val => LocationPath_private = val, LocationPath_PropertyName); }
		}

		
		public override string ToString()
		{
		    // Writes fifteen fields, each followed by '|', so the string always ends with a pipe,
		    // and an incident with every optional value null still shows every separator.
		    StringBuilder returnValue = new StringBuilder();
		    
		    returnValue.Append(Id.ToString());
            returnValue.Append("|");
            // Nullable ints print their number only when set; Guid? values print in the standard
            // hyphenated form.
            if (DutyId.HasValue) { returnValue.Append(DutyId.ToString()); }
            returnValue.Append("|");
            returnValue.Append(SiteId.ToString());
            returnValue.Append("|");
            if (EmployeeId.HasValue) { returnValue.Append(EmployeeId.ToString()); }
            returnValue.Append("|");
            if (UserId.HasValue) { returnValue.Append(UserId.ToString()); }
            returnValue.Append("|");
            returnValue.Append(IncidentTypeId.ToString());
            returnValue.Append("|");
            // LastUpdated is formatted again with the storage pattern, so this field reads like
            // LastUpdated_raw; on a new object, the getter first hands DateTime.Now to the setter.
            returnValue.Append(LastUpdated_ConvertToString(LastUpdated));
            returnValue.Append("|");
            if (Title != null) { returnValue.Append(Title.ToString()); }
            returnValue.Append("|");
            if (TourId.HasValue) { returnValue.Append(TourId.ToString()); }
            returnValue.Append("|");
            if (LocationId.HasValue) { returnValue.Append(LocationId.ToString()); }
            returnValue.Append("|");
            if (IncidentTypeName != null) { returnValue.Append(IncidentTypeName.ToString()); }
            returnValue.Append("|");
            if (IncidentTypeDescription != null) { returnValue.Append(IncidentTypeDescription.ToString()); }
            returnValue.Append("|");
            if (Status != null) { returnValue.Append(Status.ToString()); }
            returnValue.Append("|");
            if (LocationName != null) { returnValue.Append(LocationName.ToString()); }
            returnValue.Append("|");
            if (LocationPath != null) { returnValue.Append(LocationPath.ToString()); }
            returnValue.Append("|");
		    return returnValue.ToString();
		}
	}
}
