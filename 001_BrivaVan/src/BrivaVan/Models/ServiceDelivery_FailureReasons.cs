using System;
using System.Text;
using System.Runtime.CompilerServices;

namespace BrivaVan.Models
{
	/// <summary>
	/// Row of the ServiceDelivery_FailureReasons table; SQLite-net maps each public property to the
	/// column named in its attribute, and properties marked Ignore are computed views over a raw
	/// column.
	/// </summary>
	[SQLite.Table("ServiceDelivery_FailureReasons")]
	public class ServiceDelivery_FailureReasons : BaseModel
	{
		#region Fields
		int Id_private;
		string Reason_private;
		bool Inactive_private;
		bool Comments_private;
		bool Default_private;
		byte TourType_private;

		#endregion

		#region Constructors

		// normal constructor
		public ServiceDelivery_FailureReasons ( )
		{
			// Turned off so that filling a fresh object, including by SQLite-net while reading
			// rows, does not raise change notices for every property.
			NotifyIfPropertiesChange = false;
        }

		#endregion

		#region Properties

		// define property name variables
		public static string Id_PropertyName = "Id";
		/// <summary>
		/// These names are passed to SetProperty and must match the property names exactly, or
		/// change notices go out under the wrong name.
		/// </summary>
		public static string Reason_PropertyName = "Reason";
		public static string Inactive_PropertyName = "Inactive";
		public static string LastUpdated_PropertyName = "LastUpdated";
		public static string Comments_PropertyName = "Comments";
		public static string Default_PropertyName = "Default";
		public static string TourType_PropertyName = "TourType";


		// define a property
		[SQLite.PrimaryKey, SQLite.NotNull, SQLite.AutoIncrement, SQLite.Column("Id")]
		public int Id
		{
			// we just use the private variable, Id, to store the value
			get { return Id_private; }

				// we map the incoming value into the private variable Id
			set { SetProperty (Id_private, value,
				val =>
				{
					Id_private = val;
				}, Id_PropertyName); }
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("Reason")]
		public string Reason
		{
			// we just use the private variable, Reason, to store the value
			get { return Reason_private; }

				// we map the incoming value into the private variable Reason
			set { SetProperty (Reason_private, value,
				val =>
				{
					Reason_private = val;
				}, Reason_PropertyName); }
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("Inactive")]
		public bool Inactive
		{
			// we just use the private variable, Inactive, to store the value
			get { return Inactive_private; }

				// we map the incoming value into the private variable Inactive
			set { SetProperty (Inactive_private, value,
				val =>
				{
					Inactive_private = val;
				}, Inactive_PropertyName); }
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("LastUpdated")]
		public string LastUpdated_raw { get; set; } = null;
		/// <summary>
		/// Not stored; it reads and writes LastUpdated_raw, which holds the date as text.
		/// </summary>
		[SQLite.Ignore]
		public DateTime LastUpdated
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a DateTime property!
			get { return LastUpdated_raw == null ? LastUpdated = DateTime.Now : DateTime.Parse(LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture); }

				// we map the incoming value into the private raw equivalent, this way
				// we store DateTime into it's raw components
			set { SetProperty (LastUpdated_raw, LastUpdated_ConvertToString(value),
				val =>
				{
					LastUpdated_raw = val;
				}, LastUpdated_PropertyName); }
		}

		/// <summary>
		/// Fixed text layout used for storage and for ToString, e.g. 5 March 2024 14:07:09.25
		/// becomes "2024-03-05 14:07:09.250". Milliseconds are kept and anything finer is dropped,
		/// and no time zone is written.
		/// </summary>
		static public string LastUpdated_ConvertToString(DateTime date)
		{
			// Parsed back with DateTime.Parse, which follows the current culture; this sortable
			// layout reads back the same way in common cultures.
			return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("Comments")]
		public bool Comments
		{
			// we just use the private variable, Comments, to store the value
			get { return Comments_private; }

				// we map the incoming value into the private variable Comments
			set { SetProperty (Comments_private, value,
				val =>
				{
					Comments_private = val;
				}, Comments_PropertyName); }
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("Default")]
		public bool Default
		{
			// we just use the private variable, Default, to store the value
			get { return Default_private; }

				// we map the incoming value into the private variable Default
			set { SetProperty (Default_private, value,
				val =>
				{
					Default_private = val;
				}, Default_PropertyName); }
		}

		// define a property
		[SQLite.NotNull, SQLite.Column("TourType")]
		public byte TourType
		{
			// we just use the private variable, TourType, to store the value
			get { return TourType_private; }

				// we map the incoming value into the private variable TourType
			set { SetProperty (TourType_private, value,
				val =>
				{
					TourType_private = val;
				}, TourType_PropertyName); }
		}

		#endregion
		#region Extensions


		/// <summary>
		/// One pipe-separated line in column order, with a trailing pipe after the last field, e.g.
		/// "3|No access|False|2024-03-05 14:07:09.250|True|False|1|".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(this.Id.ToString());
			sb.Append("|");

			// Reason is marked NotNull for the table only; a null in memory still makes this line
			// throw.
			sb.Append(this.Reason.ToString());
			sb.Append("|");

			sb.Append(this.Inactive.ToString());
			sb.Append("|");

			// Reading LastUpdated here can set LastUpdated_raw to the current time as a side
			// effect.
			sb.Append(LastUpdated_ConvertToString(this.LastUpdated));
			sb.Append("|");

			sb.Append(this.Comments.ToString());
			sb.Append("|");

			sb.Append(this.Default.ToString());
			sb.Append("|");

			sb.Append(this.TourType.ToString());
			sb.Append("|");

			return sb.ToString();
		}

		#endregion
	}
}
