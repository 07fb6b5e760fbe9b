/*
 * Maps a row of the ServiceDelivery_ServiceProfiles table: an id, a required name and description,
 * three flags and an optional heartbeat count. Every property stores its value in a private field
 * and sends writes through the inherited SetProperty with its name constant. The constructor first
 * turns NotifyIfPropertiesChange off. No conversion step is needed, since every column is an int,
 * string, bool or nullable int that sqlite-net maps directly.
 */
namespace BrivaVan.Models
{
    using System.ComponentModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;

    [Table("ServiceDelivery_ServiceProfiles")]
	public class ServiceDelivery_ServiceProfiles : BaseModel {

		#region Fields

		private int Id_private;
		
		private string Name_private;
		
		private string Description_private;
		
		private bool Inactive_private;
		
		private bool Briefing_private;
		
		private bool Heartbeat_private;
		
		private int? HeartbeatOccurrence_private;
		#endregion


		public ServiceDelivery_ServiceProfiles():base()
		{
			// Only the inherited notify flag is set here, and every profile starts with it off.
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
		[Column("Name")]		
		public string Name {
			get {return Name_private;}
			set {
				SetProperty(Name_private, value, val => Name_private = val, Name_PropertyName);
			}
		}

		/// <summary>
		/// Description is NotNull like Name, so an insert with a null string would break the
		/// column's NOT NULL constraint.
		/// </summary>
		[NotNull]
		[Column("Description")]		
		public string Description {
			get {return Description_private;}
			set {
				SetProperty(Description_private, value, val => Description_private = val, Description_PropertyName);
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

		/// <summary>
		/// Briefing, Heartbeat and Inactive are non-nullable bools, so they default to false until
		/// set.
		/// </summary>
		[NotNull]
		[Column("Briefing")]		
		public bool Briefing {
			get {return Briefing_private;}
			set {
				SetProperty(Briefing_private, value, val => Briefing_private = val, Briefing_PropertyName);
			}
		}

		[NotNull]
		[Column("Heartbeat")]		
		public bool Heartbeat {
			get {return Heartbeat_private;}
			set {
				SetProperty(Heartbeat_private, value, val => Heartbeat_private = val, Heartbeat_PropertyName);
			}
		}

		
		
		/// <summary>
		/// HeartbeatOccurrence is the only nullable column, and nothing in this class ties its
		/// value to the Heartbeat flag.
		/// </summary>
		[Column("HeartbeatOccurrence")]		
		public int? HeartbeatOccurrence {
			get {return HeartbeatOccurrence_private;}
			set {
				SetProperty(HeartbeatOccurrence_private, value, val => HeartbeatOccurrence_private = val, HeartbeatOccurrence_PropertyName);
			}
		}

		#endregion //properties
		
		#region Property name constants

		/// <summary>
		/// Each constant is the name passed to SetProperty by the matching setter and equals that
		/// property's name.
		/// </summary>
		public static string Id_PropertyName = "Id";
		public static string Name_PropertyName = "Name";
		public static string Description_PropertyName = "Description";
		public static string Inactive_PropertyName = "Inactive";
		public static string Briefing_PropertyName = "Briefing";
		public static string Heartbeat_PropertyName = "Heartbeat";
		public static string HeartbeatOccurrence_PropertyName = "HeartbeatOccurrence";

		#endregion // property name constants
	
		/// <summary>
		/// Flags print as True or False, and a missing HeartbeatOccurrence leaves an empty last
		/// field. Id 3, names A and B, flags false, true and true, and count 5 give
		/// "3|A|B|False|True|True|5|".
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Name == null) ? "" : Name.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Description == null) ? "" : Description.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Inactive == null) ? "null" : Inactive.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Briefing == null) ? "null" : Briefing.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((Heartbeat == null) ? "null" : Heartbeat.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((HeartbeatOccurrence == null) ? "" : HeartbeatOccurrence.ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
