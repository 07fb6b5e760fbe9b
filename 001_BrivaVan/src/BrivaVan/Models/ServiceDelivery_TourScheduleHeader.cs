/*
 * Maps a row of ServiceDelivery_TourScheduleHeader: an auto-numbered id, a tour definition Guid,
 * an integer schedule type and a start date. The Guid is stored as 16 bytes and the date as
 * fixed-format text, and each setter uses its own static converter. Both converted getters fill an
 * empty raw column on the first read: the Guid with a new random value and the date with the
 * current local time.
 */
namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;
    using System;

    [Table("ServiceDelivery_TourScheduleHeader")]
	public class ServiceDelivery_TourScheduleHeader : BaseModel {

		#region Fields

		private int Id_private;
		
		

		
		private int ScheduleType_private;
		#endregion


		public ServiceDelivery_TourScheduleHeader():base()
		{
			NotifyIfPropertiesChange = false;
		}

		#region Properties



		/// <summary>
		/// sqlite-net assigns this key on insert because of AutoIncrement.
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
		[Column("TourDefinitionId")]	
		public byte[] TourDefinitionId_raw { get; set; }
		
		[Ignore]
		public System.Guid TourDefinitionId {
			get{
				// A null raw array is given a fresh Guid through the setter, so later reads return
				// that same value instead of a new one each time.
				if (TourDefinitionId_raw == null) return TourDefinitionId = System.Guid.NewGuid();
				else return new System.Guid((byte[]) TourDefinitionId_raw);				}
			set {
				SetProperty(TourDefinitionId_raw, TourDefinitionId_ConvertToBytes(value), val => TourDefinitionId_raw = val, TourDefinitionId_PropertyName);
			}
		}

		/// <summary>
		/// ToByteArray gives the 16 bytes that new Guid(byte[]) in the getter turns back into the
		/// same value.
		/// </summary>
		public static byte[] TourDefinitionId_ConvertToBytes(System.Guid guid)
			{	
				return guid.ToByteArray();
			}
		
				
		
		/// <summary>
		/// The schedule type is a bare int, and this class checks no range for it.
		/// </summary>
		[NotNull]
		[Column("ScheduleType")]		
		public int ScheduleType {
			get {return ScheduleType_private;}
			set {
				SetProperty(ScheduleType_private, value, val => ScheduleType_private = val, ScheduleType_PropertyName);
			}
		}

		[NotNull]
		[Column("StartDate")]
		public string StartDate_raw { get; set; }
		
		[Ignore]
		public System.DateTime StartDate {
			get{
				// An empty column reads as the current local time, which is also written back
				// through the setter.
				if (StartDate_raw == null) return StartDate = System.DateTime.Now;
				else return System.DateTime.Parse(StartDate_raw, System.Globalization.CultureInfo.InvariantCulture);				}
			set {
				SetProperty(StartDate_raw, StartDate_ConvertToString(value), val => StartDate_raw = val, StartDate_PropertyName);
			}
		}

		/// <summary>
		/// Formats to milliseconds with invariant digits, matching the invariant Parse in the
		/// getter.
		/// </summary>
		public static string StartDate_ConvertToString(System.DateTime date)
			{
				return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string TourDefinitionId_PropertyName = "TourDefinitionId";
		public static string ScheduleType_PropertyName = "ScheduleType";
		public static string StartDate_PropertyName = "StartDate";

		#endregion // property name constants
	
		/// <summary>
		/// Calling the getters here may fill empty columns as a side effect. The Guid and int
		/// branches always print the value, because those types cannot be null.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((TourDefinitionId == null) ? "null" : TourDefinitionId.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((ScheduleType == null) ? "null" : ScheduleType.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((StartDate_ConvertToString(StartDate) == null) ? "null" : StartDate_ConvertToString(StartDate).ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
