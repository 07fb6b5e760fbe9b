/*
 * Maps rows of ServiceDelivery_IncidentLogs_Media, with a Guid key, an optional LogId key, a file
 * type code and two required names. Guid columns are stored as 16-byte blobs: Id is generated on
 * first read when missing, while LogId keeps null as null in both directions. ToString writes five
 * pipe-terminated fields.
 */
using System;
using SQLite;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrivaVan.Models
{
	/// <summary>
	/// Incident Log Media/Attachments
	/// </summary>
	[Table("ServiceDelivery_IncidentLogs_Media")]  
	public class ServiceDelivery_IncidentLogs_Media : BaseModel
	{
		public ServiceDelivery_IncidentLogs_Media()
		{
			NotifyIfPropertiesChange = false;
		}

		public static string Id_PropertyName = "Id" ;
		[PrimaryKey, NotNull, Column("Id")]
		public byte[] Id_raw {get;set;}
		
		[Ignore]
		public Guid Id {  
			get { 
				// A missing key becomes a new Guid, which is handed to the setter and returned by
				// this read.
				if (Id_raw == null) { return (Id = Guid.NewGuid()); }
				return new Guid (Id_raw);
			} 
			set { SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);} 
		}

		public static byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray ();
		}

		public static string LogId_PropertyName = "LogId" ;
		[Column("LogId")]
		public byte[] LogId_raw {get;set;}
		
		[Ignore]
		public Guid? LogId {  
			get { 
				// Unlike Id, a missing LogId stays null, so a media row can exist without a log
				// key.
				if (LogId_raw == null) { return null; }
				return new Guid (LogId_raw);
			} 
			set { SetProperty(LogId_raw, LogId_ConvertToBytes(value), val => LogId_raw = val, LogId_PropertyName);} 
		}

		public static byte[] LogId_ConvertToBytes(Guid? guid)
		{
			// Null maps to a null blob, which the LogId getter turns back into null.
			if (guid == null) { return null; }
			return guid.Value.ToByteArray ();
		}

		public static string FileType_PropertyName = "FileType" ;
		private int FileType_private ;
		/// <summary>
		/// Not nullable: an unset FileType is 0.
		/// </summary>
		[NotNull, Column("FileType")]
		public int FileType { 
			get { return FileType_private; }
			set { SetProperty (FileType_private, value, val => FileType_private = val, FileType_PropertyName); }
		}

		public static string DisplayName_PropertyName = "DisplayName" ;
		private string DisplayName_private ;
		[NotNull, Column("DisplayName")]
		public string DisplayName { 
			get { return DisplayName_private; }
			set { SetProperty (DisplayName_private, value, val => DisplayName_private = val, DisplayName_PropertyName); }
		}

		public static string FileName_PropertyName = "FileName" ;
		private string FileName_private ;
		[NotNull, Column("FileName")]
		public string FileName { 
			get { return FileName_private; }
			set { SetProperty (FileName_private, value, val => FileName_private = val, FileName_PropertyName); }
		}

		
		public override string ToString()
		{
		    StringBuilder returnValue = new StringBuilder();
		    
		    returnValue.Append(Id.ToString());
            returnValue.Append("|");
            if (LogId.HasValue) { returnValue.Append(LogId.ToString()); }
            returnValue.Append("|");
            returnValue.Append(FileType.ToString());
            returnValue.Append("|");
            // DisplayName and FileName are dereferenced without a null check, so both must be set
            // before ToString is called, or it throws NullReferenceException.
            returnValue.Append(DisplayName.ToString());
            returnValue.Append("|");
            returnValue.Append(FileName.ToString());
            returnValue.Append("|");
		    return returnValue.ToString();
		}
	}
}
