using System;
using System.Text;
using System.Runtime.CompilerServices;
using SQLite;

namespace BrivaVan.Models
{
	/// <summary>
	/// Maps the same ServiceDelivery_FormSubmissions table with only the first eight columns.
	/// Inserting through it leaves the other columns null, and reading through it leaves them out.
	/// </summary>
	[Table("ServiceDelivery_FormSubmissions")]
	public class ServiceDelivery_FormSubmissionsV192 : BaseModel
	{
		#region Fields
		int? DutyId_private;
		int? EmployeeId_private;
		int? Duration_private;

		#endregion

		#region Constructors

		// normal constructor
		public ServiceDelivery_FormSubmissionsV192 ( )
		{
			// No change notices while the object is being filled.
			NotifyIfPropertiesChange = false;
        }

		#endregion

		#region Properties

		// define property name variables
		public static string SubmissionId_PropertyName = "SubmissionId";
		/// <summary>
		/// Must match the property names passed to SetProperty.
		/// </summary>
		public static string PublishedId_PropertyName = "PublishedId";
		public static string IncidentId_PropertyName = "IncidentId";
		public static string DutyId_PropertyName = "DutyId";
		public static string EmployeeId_PropertyName = "EmployeeId";
		public static string StartDate_PropertyName = "StartDate";
		public static string EndDate_PropertyName = "EndDate";
		public static string Duration_PropertyName = "Duration";


		// define a property
		[PrimaryKey, NotNull, Column("SubmissionId")]
		public byte[] SubmissionId_raw { get; set; } = null;
		/// <summary>
		/// Stores the Guid as the 16-byte SubmissionId_raw primary key.
		/// </summary>
		[Ignore]
		public Guid SubmissionId
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a Guid property!
			get { return SubmissionId_raw == null ? SubmissionId = Guid.NewGuid() : new Guid(SubmissionId_raw); }

				// we map the incoming value into the private raw equivalent, this way
				// we store Guid into it's raw components
			set { SetProperty (SubmissionId_raw, SubmissionId_ConvertToBytes(value),
				val =>
				{
					SubmissionId_raw = val;
				}, SubmissionId_PropertyName); }
		}

		/// <summary>
		/// Same byte layout as ServiceDelivery_FormSubmissions, so rows written through either
		/// class read the same.
		/// </summary>
		static public byte[] SubmissionId_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		// define a property
		[Column("PublishedId")]
		public byte[] PublishedId_raw { get; set; } = null;
		/// <summary>
		/// Null bytes mean no value; a length other than 16 makes the getter throw.
		/// </summary>
		[Ignore]
		public Guid? PublishedId
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a Guid property!
			get { return PublishedId_raw == null ? null : new Guid?(new Guid(PublishedId_raw)); }

				// we map the incoming value into the private raw equivalent, this way
				// we store Guid into it's raw components
			set { SetProperty (PublishedId_raw, PublishedId_ConvertToBytes(value),
				val =>
				{
					PublishedId_raw = val;
				}, PublishedId_PropertyName); }
		}

		/// <summary>
		/// Null maps to a null column.
		/// </summary>
		static public byte[] PublishedId_ConvertToBytes(Guid? guid)
		{
			if (!guid.HasValue) return null;
			return guid.Value.ToByteArray();
		}

		// define a property
		[Column("IncidentId")]
		public byte[] IncidentId_raw { get; set; } = null;
		[Ignore]
		public Guid? IncidentId
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a Guid property!
			get { return IncidentId_raw == null ? null : new Guid?(new Guid(IncidentId_raw)); }

				// we map the incoming value into the private raw equivalent, this way
				// we store Guid into it's raw components
			set { SetProperty (IncidentId_raw, IncidentId_ConvertToBytes(value),
				val =>
				{
					IncidentId_raw = val;
				}, IncidentId_PropertyName); }
		}

		static public byte[] IncidentId_ConvertToBytes(Guid? guid)
		{
			if (!guid.HasValue) return null;
			return guid.Value.ToByteArray();
		}

		// define a property
		[Column("DutyId")]
		public int? DutyId
		{
			// we just use the private variable, DutyId, to store the value
			get { return DutyId_private; }

				// we map the incoming value into the private variable DutyId
			set { SetProperty (DutyId_private, value,
				val =>
				{
					DutyId_private = val;
				}, DutyId_PropertyName); }
		}

		// define a property
		[Column("EmployeeId")]
		public int? EmployeeId
		{
			// we just use the private variable, EmployeeId, to store the value
			get { return EmployeeId_private; }

				// we map the incoming value into the private variable EmployeeId
			set { SetProperty (EmployeeId_private, value,
				val =>
				{
					EmployeeId_private = val;
				}, EmployeeId_PropertyName); }
		}

		// define a property
		[NotNull, Column("StartDate")]
		public string StartDate_raw { get; set; } = null;
		[Ignore]
		public DateTime StartDate
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a DateTime property!
			get { return StartDate_raw == null ? StartDate = DateTime.Now : DateTime.Parse(StartDate_raw, System.Globalization.CultureInfo.InvariantCulture); }

				// we map the incoming value into the private raw equivalent, this way
				// we store DateTime into it's raw components
			set { SetProperty (StartDate_raw, StartDate_ConvertToString(value),
				val =>
				{
					StartDate_raw = val;
				}, StartDate_PropertyName); }
		}

		/// <summary>
		/// Must stay the same layout as the other class, e.g. "2024-03-05 08:00:00.000"; Parse
		/// reads it back using the current culture.
		/// </summary>
		static public string StartDate_ConvertToString(DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}

		// define a property
		[Column("EndDate")]
		public string EndDate_raw { get; set; } = null;
		[Ignore]
		public DateTime? EndDate
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a DateTime property!
			get { return EndDate_raw == null ? null : new DateTime?(DateTime.Parse(EndDate_raw, System.Globalization.CultureInfo.InvariantCulture)); }

				// we map the incoming value into the private raw equivalent, this way
				// we store DateTime into it's raw components
			set { SetProperty (EndDate_raw, EndDate_ConvertToString(value),
				val =>
				{
					EndDate_raw = val;
				}, EndDate_PropertyName); }
		}

		/// <summary>
		/// Null gives a null column, which means the submission has no end yet.
		/// </summary>
		static public string EndDate_ConvertToString(DateTime? date)
		{
			if (!date.HasValue) return null;
			return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}

		// define a property
		[Column("Duration")]
		public int? Duration
		{
			// we just use the private variable, Duration, to store the value
			get { return Duration_private; }

				// we map the incoming value into the private variable Duration
			set { SetProperty (Duration_private, value,
				val =>
				{
					Duration_private = val;
				}, Duration_PropertyName); }
		}

		#endregion
		#region Extensions


		/// <summary>
		/// Eight fields, each followed by a pipe, with empty text for missing values, e.g.
		/// "guid||||7|2024-03-05 08:00:00.000|||".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// Reading SubmissionId can create and store a key as a side effect.
			sb.Append(this.SubmissionId.ToString());
			sb.Append("|");

			if (this.PublishedId.HasValue)
			{
				sb.Append(this.PublishedId.ToString());
			}
			sb.Append("|");

			if (this.IncidentId.HasValue)
			{
				sb.Append(this.IncidentId.ToString());
			}
			sb.Append("|");

			if (this.DutyId.HasValue)
			{
				sb.Append(this.DutyId.ToString());
			}
			sb.Append("|");

			if (this.EmployeeId.HasValue)
			{
				sb.Append(this.EmployeeId.ToString());
			}
			sb.Append("|");

			// Reading StartDate can store the current time as a side effect.
			sb.Append(StartDate_ConvertToString(this.StartDate));
			sb.Append("|");

			if (this.EndDate.HasValue)
			{
				sb.Append(EndDate_ConvertToString(this.EndDate));
			}
			sb.Append("|");

			if (this.Duration.HasValue)
			{
				sb.Append(this.Duration.ToString());
			}
			sb.Append("|");

			return sb.ToString();
		}

		#endregion
	}
}
