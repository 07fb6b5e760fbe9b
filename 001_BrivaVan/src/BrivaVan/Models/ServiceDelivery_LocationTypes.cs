/*
 * Maps a row of the ServiceDelivery_LocationTypes table: an auto-numbered id, a required type
 * name, an inactive flag and a last-updated time. The time lives in a text column in a fixed
 * invariant format. The DateTime property converts it both ways through
 * LastUpdated_ConvertToString and DateTime.Parse. Reading LastUpdated while the column is empty
 * stamps the current local time through the setter, so a plain read can change the row.
 */
namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;
    using System;

    [Table("ServiceDelivery_LocationTypes")]
	public class ServiceDelivery_LocationTypes : BaseModel {

		#region Fields

		private int Id_private;
		
		private string Type_private;
		
		private bool Inactive_private;
		#endregion


		public ServiceDelivery_LocationTypes():base()
		{
			NotifyIfPropertiesChange = false;
		}

		#region Properties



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
		[Column("Type")]		
		public string Type {
			get {return Type_private;}
			set {
				SetProperty(Type_private, value, val => Type_private = val, Type_PropertyName);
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

		[NotNull]
		[Column("LastUpdated")]
		public string LastUpdated_raw { get; set; }
		
		[Ignore]
		public System.DateTime LastUpdated {
			get{
				// A null raw value becomes DateTime.Now through the setter, so the returned time
				// is also stored for later reads and saves.
				if (LastUpdated_raw == null) return LastUpdated = System.DateTime.Now;
				else return System.DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);				}
			set {
				SetProperty(LastUpdated_raw, LastUpdated_ConvertToString(value), val => LastUpdated_raw = val, LastUpdated_PropertyName);
			}
		}

		/// <summary>
		/// Writes millisecond precision with invariant digits, so a time 7 ms past the second ends
		/// in ".007". Ticks below a millisecond are dropped, and the parsed value does not keep the
		/// original DateTime Kind.
		/// </summary>
		public static string LastUpdated_ConvertToString(System.DateTime date)
			{
				return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string Type_PropertyName = "Type";
		public static string Inactive_PropertyName = "Inactive";
		public static string LastUpdated_PropertyName = "LastUpdated";

		#endregion // property name constants
	
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Type == null) ? "" : Type.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Inactive == null) ? "null" : Inactive.ToString()));

			aStringBuilder.Append("|");
			// LastUpdated goes through the same format as the column. If the column is empty, the
			// getter stamps it before the text is built.
			aStringBuilder.Append(((LastUpdated_ConvertToString(LastUpdated) == null) ? "null" : LastUpdated_ConvertToString(LastUpdated).ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
