/*
 * Defines two mappings onto the SQLite table ServiceDelivery_TourDefinition:
 * ServiceDelivery_TourDefinitionV201 with fifteen columns, and ServiceDelivery_TourDefinitionV192
 * with the first twelve, lacking FormId, CurrentPublishedId and IsTouchAndGoTour. Both store Guids
 * as 16-byte arrays and date-times as invariant-culture text in the form yyyy-MM-dd HH:mm:ss.fff.
 * Ignore-marked wrapper properties convert between those raw columns and Guid or DateTime values.
 * Every setter hands the old value, the converted new value, a field-writing lambda and a
 * property-name constant to the base model's SetProperty. ToString renders the columns as one
 * pipe-delimited line in the storage date format.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using SQLite;

namespace BrivaVan.Models
{
	[Table("ServiceDelivery_TourDefinition")]
	public class ServiceDelivery_TourDefinitionV201 : BaseModel
	{
		/// <summary>
		/// Sets the base model's NotifyIfPropertiesChange to false as soon as the object is built,
		/// before the mapper or any caller assigns a column.
		/// </summary>
		public ServiceDelivery_TourDefinitionV201()
		{
			NotifyIfPropertiesChange = false;
		}

		[PrimaryKey, NotNull]
		[Column("Id")]
		public Byte[] Id_raw { get; set; }

		[Ignore]
		public Guid Id
		{
			get
			{
				// A null key is replaced on first read by a new random Guid written back through
				// the setter, so Id stays stable once it has been read.
				if (Id_raw == null)
				{
					var temp = Guid.NewGuid();
					return Id = temp;
				}
				return new Guid(Id_raw);
			}
			set
			{
				// The Guid is converted to bytes before SetProperty, so the old and new values
				// passed in are both byte arrays; the lambda is what actually writes Id_raw.
				this.SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);
			}
		}

		public static Byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		public static String Id_PropertyName = "Id";

		private Int32 SiteId_private;
		[NotNull]
		[Column("SiteId")]
		public Int32 SiteId
		{
			get
			{
				return SiteId_private;
			}
			set
			{
				this.SetProperty(SiteId_private, value, val => SiteId_private = val, SiteId_PropertyName);
			}
		}

		public static String SiteId_PropertyName = "SiteId";

		private String Name_private;
		/// <summary>
		/// NotNull constrains only the column; the in-memory property starts as null until it is
		/// assigned.
		/// </summary>
		[NotNull]
		[Column("Name")]
		public String Name
		{
			get
			{
				return Name_private;
			}
			set
			{
				this.SetProperty(Name_private, value, val => Name_private = val, Name_PropertyName);
			}
		}

		public static String Name_PropertyName = "Name";

		private String Description_private;
		[NotNull]
		[Column("Description")]
		public String Description
		{
			get
			{
				return Description_private;
			}
			set
			{
				this.SetProperty(Description_private, value, val => Description_private = val, Description_PropertyName);
			}
		}

		public static String Description_PropertyName = "Description";

		private String Notes_private;
		[Column("Notes")]
		public String Notes
		{
			get
			{
				return Notes_private;
			}
			set
			{
				this.SetProperty(Notes_private, value, val => Notes_private = val, Notes_PropertyName);
			}
		}

		public static String Notes_PropertyName = "Notes";

		private Boolean FlexibleTour_private;
		[NotNull]
		[Column("FlexibleTour")]
		public Boolean FlexibleTour
		{
			get
			{
				return FlexibleTour_private;
			}
			set
			{
				this.SetProperty(FlexibleTour_private, value, val => FlexibleTour_private = val, FlexibleTour_PropertyName);
			}
		}

		public static String FlexibleTour_PropertyName = "FlexibleTour";

		/// <summary>
		/// Nullable, so a missing duration is stored as NULL rather than 0, and ToString leaves its
		/// field empty.
		/// </summary>
		private Int32? ExpectedDuration_private;
		[Column("ExpectedDuration")]
		public Int32? ExpectedDuration
		{
			get
			{
				return ExpectedDuration_private;
			}
			set
			{
				this.SetProperty(ExpectedDuration_private, value, val => ExpectedDuration_private = val, ExpectedDuration_PropertyName);
			}
		}

		public static String ExpectedDuration_PropertyName = "ExpectedDuration";

		private Boolean Inactive_private;
		[NotNull]
		[Column("Inactive")]
		public Boolean Inactive
		{
			get
			{
				return Inactive_private;
			}
			set
			{
				this.SetProperty(Inactive_private, value, val => Inactive_private = val, Inactive_PropertyName);
			}
		}

		public static String Inactive_PropertyName = "Inactive";

		private Boolean Scheduling_private;
		[NotNull]
		[Column("Scheduling")]
		public Boolean Scheduling
		{
			get
			{
				return Scheduling_private;
			}
			set
			{
				this.SetProperty(Scheduling_private, value, val => Scheduling_private = val, Scheduling_PropertyName);
			}
		}

		public static String Scheduling_PropertyName = "Scheduling";

		/// <summary>
		/// This text column is what is persisted; PreTime is only a typed view over it.
		/// </summary>
		[Column("PreTime")]
		public String PreTime_raw { get; set; }

		[Ignore]
		public DateTime? PreTime
		{
			get
			{
				// NULL text maps to a null DateTime. Any other text is parsed with the invariant
				// culture, so a string that does not parse throws FormatException on every read.
				if (PreTime_raw == null)
				{
					return null;
				}
				return DateTime.Parse(PreTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				// Formatting happens before SetProperty, so the value compared and stored is the
				// text form, not the DateTime.
				this.SetProperty(PreTime_raw, PreTime_ConvertToString(value), val => PreTime_raw = val, PreTime_PropertyName);
			}
		}

		/// <summary>
		/// Formats to millisecond precision with a 24-hour clock and no offset, so sub-millisecond
		/// ticks and DateTimeKind are lost on the way back. For example, a time of 14:05:09.5004 is
		/// stored as 14:05:09.500 and parses back with Kind Unspecified. A null input gives a null
		/// column, and String.Concat of the single string returns it unchanged.
		/// </summary>
		public static String PreTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String PreTime_PropertyName = "PreTime";

		[Column("DueTime")]
		public String DueTime_raw { get; set; }

		[Ignore]
		public DateTime? DueTime
		{
			get
			{
				if (DueTime_raw == null)
				{
					return null;
				}
				// Same parse rules as PreTime: NULL stays null, and any other text is parsed with
				// the invariant culture.
				return DateTime.Parse(DueTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				this.SetProperty(DueTime_raw, DueTime_ConvertToString(value), val => DueTime_raw = val, DueTime_PropertyName);
			}
		}

		/// <summary>
		/// Identical to PreTime_ConvertToString; ToString reuses it, so printed times match the
		/// stored text exactly.
		/// </summary>
		public static String DueTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String DueTime_PropertyName = "DueTime";

		[Column("PostTime")]
		public String PostTime_raw { get; set; }

		[Ignore]
		public DateTime? PostTime
		{
			get
			{
				if (PostTime_raw == null)
				{
					return null;
				}
				return DateTime.Parse(PostTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				this.SetProperty(PostTime_raw, PostTime_ConvertToString(value), val => PostTime_raw = val, PostTime_PropertyName);
			}
		}

		public static String PostTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String PostTime_PropertyName = "PostTime";

		private Int32? FormId_private;
		[Column("FormId")]
		public Int32? FormId
		{
			get
			{
				return FormId_private;
			}
			set
			{
				this.SetProperty(FormId_private, value, val => FormId_private = val, FormId_PropertyName);
			}
		}

		public static String FormId_PropertyName = "FormId";

		/// <summary>
		/// A nullable Guid column: unlike Id, a null value here is kept as null instead of
		/// generating a new Guid.
		/// </summary>
		[Column("CurrentPublishedId")]
		public Byte[] CurrentPublishedId_raw { get; set; }

		[Ignore]
		public Guid? CurrentPublishedId
		{
			get
			{
				// A null column returns null and this getter never writes, so reading does not
				// change the row.
				if (CurrentPublishedId_raw == null)
				{
					return null;
				}
				return new Guid(CurrentPublishedId_raw);
			}
			set
			{
				this.SetProperty(CurrentPublishedId_raw, CurrentPublishedId_ConvertToBytes(value), val => CurrentPublishedId_raw = val, CurrentPublishedId_PropertyName);
			}
		}

		public static Byte[] CurrentPublishedId_ConvertToBytes(Guid? guid)
		{
			// Maps null to a null column and any Guid to its 16 bytes, so setting null clears the
			// raw value.
			return guid.HasValue ? guid.Value.ToByteArray() : null;
		}

		public static String CurrentPublishedId_PropertyName = "CurrentPublishedId";

		private Boolean IsTouchAndGoTour_private;
		[NotNull]
		[Column("IsTouchAndGoTour")]
		public Boolean IsTouchAndGoTour
		{
			get
			{
				return IsTouchAndGoTour_private;
			}
			set
			{
				this.SetProperty(IsTouchAndGoTour_private, value, val => IsTouchAndGoTour_private = val, IsTouchAndGoTour_PropertyName);
			}
		}

		public static String IsTouchAndGoTour_PropertyName = "IsTouchAndGoTour";

		/// <summary>
		/// Emits the fifteen columns in declaration order, each followed by a pipe, which leaves a
		/// trailing pipe. A nullable column that is null contributes an empty field; with Notes
		/// null and FlexibleTour false, the segment after Description reads ||False|. Booleans
		/// print as True or False, and reading Id here can assign a new one when it was unset.
		/// </summary>
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Id.ToString());
			sb.Append("|");
			sb.Append(SiteId.ToString());
			sb.Append("|");
			sb.Append(Name.ToString());
			sb.Append("|");
			sb.Append(Description.ToString());
			sb.Append("|");
			if (Notes != null)
			{
			    sb.Append(Notes.ToString());
			}
			sb.Append("|");
			sb.Append(FlexibleTour.ToString());
			sb.Append("|");
			if (ExpectedDuration != null)
			{
			    sb.Append(ExpectedDuration.ToString());
			}
			sb.Append("|");
			sb.Append(Inactive.ToString());
			sb.Append("|");
			sb.Append(Scheduling.ToString());
			sb.Append("|");
			// PreTime is formatted through the converter rather than DateTime.ToString, which
			// keeps the current culture out of the output.
			if (PreTime != null)
			{
			    sb.Append(PreTime_ConvertToString(PreTime));
			}
			sb.Append("|");
			if (DueTime != null)
			{
			    sb.Append(DueTime_ConvertToString(DueTime));
			}
			sb.Append("|");
			if (PostTime != null)
			{
			    sb.Append(PostTime_ConvertToString(PostTime));
			}
			sb.Append("|");
			if (FormId != null)
			{
			    sb.Append(FormId.ToString());
			}
			sb.Append("|");
			// When set, the Guid prints in the default hyphenated 36-character form.
			if (CurrentPublishedId != null)
			{
			    sb.Append(CurrentPublishedId.ToString());
			}
			sb.Append("|");
			sb.Append(IsTouchAndGoTour.ToString());
			sb.Append("|");
			return sb.ToString();
		}
	}

	/// <summary>
	/// A second mapping onto the same table name, with only the first twelve of V201's columns.
	/// sqlite-net maps only the properties a class declares, so reads and writes through this class
	/// leave out FormId, CurrentPublishedId and IsTouchAndGoTour. The shared members behave the
	/// same as in V201.
	/// </summary>
	[Table("ServiceDelivery_TourDefinition")]
	public class ServiceDelivery_TourDefinitionV192 : BaseModel
	{
		public ServiceDelivery_TourDefinitionV192()
		{
			NotifyIfPropertiesChange = false;
		}

		[PrimaryKey, NotNull]
		[Column("Id")]
		public Byte[] Id_raw { get; set; }

		[Ignore]
		public Guid Id
		{
			get
			{
				// Same first-read Guid generation as V201's Id: a null column gets a new random
				// Guid that is written back.
				if (Id_raw == null)
				{
					var temp = Guid.NewGuid();
					return Id = temp;
				}
				return new Guid(Id_raw);
			}
			set
			{
				this.SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);
			}
		}

		public static Byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		public static String Id_PropertyName = "Id";

		private Int32 SiteId_private;
		[NotNull]
		[Column("SiteId")]
		public Int32 SiteId
		{
			get
			{
				return SiteId_private;
			}
			set
			{
				this.SetProperty(SiteId_private, value, val => SiteId_private = val, SiteId_PropertyName);
			}
		}

		public static String SiteId_PropertyName = "SiteId";

		private String Name_private;
		[NotNull]
		[Column("Name")]
		public String Name
		{
			get
			{
				return Name_private;
			}
			set
			{
				this.SetProperty(Name_private, value, val => Name_private = val, Name_PropertyName);
			}
		}

		public static String Name_PropertyName = "Name";

		private String Description_private;
		[NotNull]
		[Column("Description")]
		public String Description
		{
			get
			{
				return Description_private;
			}
			set
			{
				this.SetProperty(Description_private, value, val => Description_private = val, Description_PropertyName);
			}
		}

		public static String Description_PropertyName = "Description";

		private String Notes_private;
		[Column("Notes")]
		public String Notes
		{
			get
			{
				return Notes_private;
			}
			set
			{
				this.SetProperty(Notes_private, value, val => Notes_private = val, Notes_PropertyName);
			}
		}

		public static String Notes_PropertyName = "Notes";

		private Boolean FlexibleTour_private;
		[NotNull]
		[Column("FlexibleTour")]
		public Boolean FlexibleTour
		{
			get
			{
				return FlexibleTour_private;
			}
			set
			{
				this.SetProperty(FlexibleTour_private, value, val => FlexibleTour_private = val, FlexibleTour_PropertyName);
			}
		}

		public static String FlexibleTour_PropertyName = "FlexibleTour";

		private Int32? ExpectedDuration_private;
		[Column("ExpectedDuration")]
		public Int32? ExpectedDuration
		{
			get
			{
				return ExpectedDuration_private;
			}
			set
			{
				this.SetProperty(ExpectedDuration_private, value, val => ExpectedDuration_private = val, ExpectedDuration_PropertyName);
			}
		}

		public static String ExpectedDuration_PropertyName = "ExpectedDuration";

		private Boolean Inactive_private;
		[NotNull]
		[Column("Inactive")]
		public Boolean Inactive
		{
			get
			{
				return Inactive_private;
			}
			set
			{
				this.SetProperty(Inactive_private, value, val => Inactive_private = val, Inactive_PropertyName);
			}
		}

		public static String Inactive_PropertyName = "Inactive";

		private Boolean Scheduling_private;
		[NotNull]
		[Column("Scheduling")]
		public Boolean Scheduling
		{
			get
			{
				return Scheduling_private;
			}
			set
			{
				this.SetProperty(Scheduling_private, value, val => Scheduling_private = val, Scheduling_PropertyName);
			}
		}

		public static String Scheduling_PropertyName = "Scheduling";

		[Column("PreTime")]
		public String PreTime_raw { get; set; }

		[Ignore]
		public DateTime? PreTime
		{
			get
			{
				if (PreTime_raw == null)
				{
					return null;
				}
				return DateTime.Parse(PreTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				this.SetProperty(PreTime_raw, PreTime_ConvertToString(value), val => PreTime_raw = val, PreTime_PropertyName);
			}
		}

		/// <summary>
		/// Parsing and formatting match V201, so time text written through either class reads back
		/// the same through the other.
		/// </summary>
		public static String PreTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String PreTime_PropertyName = "PreTime";

		[Column("DueTime")]
		public String DueTime_raw { get; set; }

		[Ignore]
		public DateTime? DueTime
		{
			get
			{
				if (DueTime_raw == null)
				{
					return null;
				}
				return DateTime.Parse(DueTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				this.SetProperty(DueTime_raw, DueTime_ConvertToString(value), val => DueTime_raw = val, DueTime_PropertyName);
			}
		}

		public static String DueTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String DueTime_PropertyName = "DueTime";

		[Column("PostTime")]
		public String PostTime_raw { get; set; }

		[Ignore]
		public DateTime? PostTime
		{
			get
			{
				if (PostTime_raw == null)
				{
					return null;
				}
				return DateTime.Parse(PostTime_raw, System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				this.SetProperty(PostTime_raw, PostTime_ConvertToString(value), val => PostTime_raw = val, PostTime_PropertyName);
			}
		}

		public static String PostTime_ConvertToString(DateTime? date)
		{
			return date.HasValue ? String.Concat(date?.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)) : null;
		}

		public static String PostTime_PropertyName = "PostTime";

		/// <summary>
		/// Produces the first twelve fields of V201's ToString in the same order and format, ending
		/// after PostTime with a trailing pipe.
		/// </summary>
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Id.ToString());
			sb.Append("|");
			sb.Append(SiteId.ToString());
			sb.Append("|");
			sb.Append(Name.ToString());
			sb.Append("|");
			sb.Append(Description.ToString());
			sb.Append("|");
			if (Notes != null)
			{
			    sb.Append(Notes.ToString());
			}
			sb.Append("|");
			sb.Append(FlexibleTour.ToString());
			sb.Append("|");
			if (ExpectedDuration != null)
			{
			    sb.Append(ExpectedDuration.ToString());
			}
			sb.Append("|");
			sb.Append(Inactive.ToString());
			sb.Append("|");
			sb.Append(Scheduling.ToString());
			sb.Append("|");
			if (PreTime != null)
			{
			    sb.Append(PreTime_ConvertToString(PreTime));
			}
			sb.Append("|");
			if (DueTime != null)
			{
			    sb.Append(DueTime_ConvertToString(DueTime));
			}
			sb.Append("|");
			if (PostTime != null)
			{
			    sb.Append(PostTime_ConvertToString(PostTime));
			}
			sb.Append("|");
			return sb.ToString();
		}
	}
}
