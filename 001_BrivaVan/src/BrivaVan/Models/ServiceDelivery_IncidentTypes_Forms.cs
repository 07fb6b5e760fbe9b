/*
 * Maps one row of the ServiceDelivery_IncidentTypes_Forms SQLite table, which links an incident
 * type id to a form id and adds an optional published Guid and display order. Each mapped property
 * keeps its value in a private field or a raw column and sends every write through the inherited
 * SetProperty with its name constant. The Guid is held in a byte array column and rebuilt on each
 * read, so only the raw bytes reach the database.
 */
namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;
    using System;

    [Table("ServiceDelivery_IncidentTypes_Forms")]
	public class ServiceDelivery_IncidentTypes_Forms : BaseModel {

		#region Fields

		private int Id_private;
		
		private int IncidentTypeId_private;
		
		private int FormId_private;
		
		
		private int? DisplayOrder_private;
		#endregion


		public ServiceDelivery_IncidentTypes_Forms():base()
		{
			// The inherited notify flag is the only state the constructor sets, and it is off for
			// every new instance.
			NotifyIfPropertiesChange = false;
		}

		#region Properties



		/// <summary>
		/// Because of AutoIncrement, sqlite-net fills this key when the row is inserted, so new
		/// rows need not set it.
		/// </summary>
		[PrimaryKey]
		[NotNull]
		[AutoIncrement]
		[Column("Id")]		
		public int Id {
			get {return Id_private;}
			set {
				SetProperty(Id_private, value, val => Id_private = val, Id_PropertyName);
			}
		}

		[NotNull]
		[Column("IncidentTypeId")]		
		public int IncidentTypeId {
			get {return IncidentTypeId_private;}
			set {
				SetProperty(IncidentTypeId_private, value, val => IncidentTypeId_private = val, IncidentTypeId_PropertyName);
			}
		}

		[NotNull]
		[Column("FormId")]		
		public int FormId {
			get {return FormId_private;}
			set {
				SetProperty(FormId_private, value, val => FormId_private = val, FormId_PropertyName);
			}
		}


		
		/// <summary>
		/// Holds the 16 bytes from Guid.ToByteArray, and a null column means there is no published
		/// id.
		/// </summary>
		[Column("CurrentPublishedId")]	
		public byte[] CurrentPublishedId_raw { get; set; }
		/// <summary>
		/// Ignore keeps the Guid out of the table, and reads rebuild it from the raw bytes. new
		/// Guid throws if the stored array is not 16 bytes long.
		/// </summary>
		[Ignore]
		public System.Guid? CurrentPublishedId {
			get {
				if (CurrentPublishedId_raw == null) return null;
				else return new System.Guid((byte[]) CurrentPublishedId_raw);
			}
			set {
				SetProperty(CurrentPublishedId_raw, CurrentPublishedId_ConvertToBytes(value), val => CurrentPublishedId_raw = val, CurrentPublishedId_PropertyName);
			}
		}

		/// <summary>
		/// The setter uses this to turn the optional Guid into stored bytes, with null mapping to a
		/// null column.
		/// </summary>
		public static byte[] CurrentPublishedId_ConvertToBytes(System.Guid? guid)
			{
				if (guid == null) return null;
				else return guid.Value.ToByteArray();
			}
		
		
		[Column("DisplayOrder")]		
		public int? DisplayOrder {
			get {return DisplayOrder_private;}
			set {
				SetProperty(DisplayOrder_private, value, val => DisplayOrder_private = val, DisplayOrder_PropertyName);
			}
		}

		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string IncidentTypeId_PropertyName = "IncidentTypeId";
		public static string FormId_PropertyName = "FormId";
		public static string CurrentPublishedId_PropertyName = "CurrentPublishedId";
		public static string DisplayOrder_PropertyName = "DisplayOrder";

		#endregion // property name constants
	
		/// <summary>
		/// Appends a pipe after every field and writes an empty field for a missing Guid or order.
		/// Ids 5, 2 and 9, no Guid and order 3 give "5|2|9||3|".
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((IncidentTypeId == null) ? "null" : IncidentTypeId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((FormId == null) ? "null" : FormId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((CurrentPublishedId == null) ? "" : CurrentPublishedId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((DisplayOrder == null) ? "" : DisplayOrder.ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
