/*
 * Maps a row of ServiceDelivery_ServiceProfiles_EffectiveDates, which pairs a date with the id of
 * a service profile. The date is kept in a text column and converted by
 * EffectiveDate_ConvertToString on write and by invariant DateTime.Parse on read. Reading the date
 * while the column is empty first writes the current local time.
 */
namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;
    using System;

    [Table("ServiceDelivery_ServiceProfiles_EffectiveDates")]
	public class ServiceDelivery_ServiceProfiles_EffectiveDates : BaseModel {

		#region Fields

		private int Id_private;
		

		
		private int ServiceProfilesId_private;
		#endregion


		public ServiceDelivery_ServiceProfiles_EffectiveDates():base()
		{
			NotifyIfPropertiesChange = false;
		}

		#region Properties



		/// <summary>
		/// sqlite-net fills this key on insert because of AutoIncrement.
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
		[Column("EffectiveDate")]
		public string EffectiveDate_raw { get; set; }
		
		[Ignore]
		public System.DateTime EffectiveDate {
			get{
				// With an empty column, the getter assigns DateTime.Now through the setter, so the
				// first read stores the current local time.
				if (EffectiveDate_raw == null) return EffectiveDate = System.DateTime.Now;
				else return System.DateTime.Parse(EffectiveDate_raw, System.Globalization.CultureInfo.InvariantCulture);				}
			set {
				SetProperty(EffectiveDate_raw, EffectiveDate_ConvertToString(value), val => EffectiveDate_raw = val, EffectiveDate_PropertyName);
			}
		}

		/// <summary>
		/// Uses the same fixed layout as the other date columns and keeps milliseconds. Because the
		/// text runs from year down to millisecond with fixed widths, string order matches time
		/// order for four-digit years.
		/// </summary>
		public static string EffectiveDate_ConvertToString(System.DateTime date)
			{
				return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		
		/// <summary>
		/// Holds the profile id as a plain int, and this class declares no link to the profile
		/// table.
		/// </summary>
		[NotNull]
		[Column("ServiceProfilesId")]		
		public int ServiceProfilesId {
			get {return ServiceProfilesId_private;}
			set {
				SetProperty(ServiceProfilesId_private, value, val => ServiceProfilesId_private = val, ServiceProfilesId_PropertyName);
			}
		}

		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string EffectiveDate_PropertyName = "EffectiveDate";
		public static string ServiceProfilesId_PropertyName = "ServiceProfilesId";

		#endregion // property name constants
	
		/// <summary>
		/// Renders the id, the formatted date and the profile id, each followed by a pipe. Reading
		/// EffectiveDate here may stamp an empty row first.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((EffectiveDate_ConvertToString(EffectiveDate) == null) ? "null" : EffectiveDate_ConvertToString(EffectiveDate).ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((ServiceProfilesId == null) ? "null" : ServiceProfilesId.ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
