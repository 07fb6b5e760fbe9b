using System;
using System.Text;
using System.Runtime.CompilerServices;
using SQLite;

namespace BrivaVan.Models
{
	/// <summary>
	/// Form submission row keyed by a Guid stored as bytes. ServiceDelivery_FormSubmissionsV192
	/// maps the same table with fewer columns.
	/// </summary>
	[Table("ServiceDelivery_FormSubmissions")]
	public class ServiceDelivery_FormSubmissions : BaseModel
	{
		#region Fields
		/// <summary>
		/// Only plain values keep private fields; Guid and date values live in their *_raw
		/// properties.
		/// </summary>
		int? DutyId_private;
		int? EmployeeId_private;
		int? Duration_private;
		int? FormPassMark_private;
		string FormTitle_private;
		string FormSubtitle_private;

		#endregion

		#region Constructors

		// normal constructor
		public ServiceDelivery_FormSubmissions ( )
		{
			// No change notices while SQLite-net or other code fills the object.
			NotifyIfPropertiesChange = false;
        }

		#endregion

		#region Properties

		// define property name variables
		public static string SubmissionId_PropertyName = "SubmissionId";
		/// <summary>
		/// These names go to SetProperty and must match the property names.
		/// </summary>
		public static string PublishedId_PropertyName = "PublishedId";
		public static string IncidentId_PropertyName = "IncidentId";
		public static string DutyId_PropertyName = "DutyId";
		public static string EmployeeId_PropertyName = "EmployeeId";
		public static string StartDate_PropertyName = "StartDate";
		public static string EndDate_PropertyName = "EndDate";
		public static string Duration_PropertyName = "Duration";
		public static string TourDefinitionLocationId_PropertyName = "TourDefinitionLocationId";
		public static string TourId_PropertyName = "TourId";
		public static string FormPassMark_PropertyName = "FormPassMark";
		public static string FormTitle_PropertyName = "FormTitle";
		public static string FormSubtitle_PropertyName = "FormSubtitle";


		// define a property
		[PrimaryKey, NotNull, Column("SubmissionId")]
		public byte[] SubmissionId_raw { get; set; } = null;
		/// <summary>
		/// Not stored; reads and writes the 16-byte SubmissionId_raw primary key.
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
		/// Guid.ToByteArray puts the first three groups in little-endian order, so the stored bytes
		/// differ from the order of the text form. Any reader has to rebuild the Guid with new
		/// Guid(byte[]) and not by comparing text.
		/// </summary>
		static public byte[] SubmissionId_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		// define a property
		[Column("PublishedId")]
		public byte[] PublishedId_raw { get; set; } = null;
		/// <summary>
		/// Null raw bytes mean no value; a byte array not 16 long makes the getter throw.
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
		/// Null maps to a null column, which keeps the round trip null in and null out.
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
		/// <summary>
		/// The getter fills StartDate_raw with the current time on first read, as SubmissionId does
		/// with its key.
		/// </summary>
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
		/// Same layout as the other dates, e.g. "2024-03-05 08:00:00.000"; the time zone is not
		/// kept.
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
		/// Null gives a null column; EndDate is the only date here allowed to be empty.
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

		// define a property
		[Column("TourDefinitionLocationId")]
		public byte[] TourDefinitionLocationId_raw { get; set; } = null;
		[Ignore]
		public Guid? TourDefinitionLocationId
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a Guid property!
			get { return TourDefinitionLocationId_raw == null ? null : new Guid?(new Guid(TourDefinitionLocationId_raw)); }

				// we map the incoming value into the private raw equivalent, this way
				// we store Guid into it's raw components
			set { SetProperty (TourDefinitionLocationId_raw, TourDefinitionLocationId_ConvertToBytes(value),
				val =>
				{
					TourDefinitionLocationId_raw = val;
				}, TourDefinitionLocationId_PropertyName); }
		}

		static public byte[] TourDefinitionLocationId_ConvertToBytes(Guid? guid)
		{
			if (!guid.HasValue) return null;
			return guid.Value.ToByteArray();
		}

		// define a property
		[Column("TourId")]
		public byte[] TourId_raw { get; set; } = null;
		[Ignore]
		public Guid? TourId
		{
			// the returned property will be converted from it's raw elements
			// thus, it allows the property to be a Guid property!
			get { return TourId_raw == null ? null : new Guid?(new Guid(TourId_raw)); }

				// we map the incoming value into the private raw equivalent, this way
				// we store Guid into it's raw components
			set { SetProperty (TourId_raw, TourId_ConvertToBytes(value),
				val =>
				{
					TourId_raw = val;
				}, TourId_PropertyName); }
		}

		static public byte[] TourId_ConvertToBytes(Guid? guid)
		{
			if (!guid.HasValue) return null;
			return guid.Value.ToByteArray();
		}

		// define a property
		[Column("FormPassMark")]
		public int? FormPassMark
		{
			// we just use the private variable, FormPassMark, to store the value
			get { return FormPassMark_private; }

				// we map the incoming value into the private variable FormPassMark
			set { SetProperty (FormPassMark_private, value,
				val =>
				{
					FormPassMark_private = val;
				}, FormPassMark_PropertyName); }
		}

		// define a property
		[Column("FormTitle")]
		public string FormTitle
		{
			// we just use the private variable, FormTitle, to store the value
			get { return FormTitle_private; }

				// we map the incoming value into the private variable FormTitle
			set { SetProperty (FormTitle_private, value,
				val =>
				{
					FormTitle_private = val;
				}, FormTitle_PropertyName); }
		}

		// define a property
		[Column("FormSubtitle")]
		public string FormSubtitle
		{
			// we just use the private variable, FormSubtitle, to store the value
			get { return FormSubtitle_private; }

				// we map the incoming value into the private variable FormSubtitle
			set { SetProperty (FormSubtitle_private, value,
				val =>
				{
					FormSubtitle_private = val;
				}, FormSubtitle_PropertyName); }
		}

		#endregion
		#region Extensions


		/// <summary>
		/// One field per column with a trailing pipe; empty optional fields leave two pipes side by
		/// side, so there are always thirteen separators.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// Reading SubmissionId can create and store a new key if none was set.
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

			// Reading StartDate can store the current time if none was set.
			sb.Append(StartDate_ConvertToString(this.StartDate));
			sb.Append("|");

			if (this.EndDate.HasValue)
			{
				// Formatted with the storage layout rather than DateTime.ToString, so it matches
				// the stored text.
				sb.Append(EndDate_ConvertToString(this.EndDate));
			}
			sb.Append("|");

			if (this.Duration.HasValue)
			{
				sb.Append(this.Duration.ToString());
			}
			sb.Append("|");

			if (this.TourDefinitionLocationId.HasValue)
			{
				sb.Append(this.TourDefinitionLocationId.ToString());
			}
			sb.Append("|");

			if (this.TourId.HasValue)
			{
				sb.Append(this.TourId.ToString());
			}
			sb.Append("|");

			if (this.FormPassMark.HasValue)
			{
				sb.Append(this.FormPassMark.ToString());
			}
			sb.Append("|");

			// FormTitle and FormSubtitle are only checked for null; text that contains "|" would
			// add extra separators.
			if (this.FormTitle != null)
			{
				sb.Append(this.FormTitle.ToString());
			}
			sb.Append("|");

			if (this.FormSubtitle != null)
			{
				sb.Append(this.FormSubtitle.ToString());
			}
			sb.Append("|");

			return sb.ToString();
		}

		#endregion
	}
}
