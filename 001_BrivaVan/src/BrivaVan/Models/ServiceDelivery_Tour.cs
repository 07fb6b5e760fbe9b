using SQLite;
using System;
using System.Linq;
using System.Text;

namespace BrivaVan.Models
{
    /// <summary>
    /// <para>These are the Tour instances that are being managed.</para>
    /// </summary>
    [Table("ServiceDelivery_Tour")]
    public class ServiceDelivery_Tour : BaseModel
    {
        #region Constructor
        /// <summary>
        /// Sets up the Table for SQLite and stops the OnPropertyChanged event firing from this object.
        /// </summary>
        public ServiceDelivery_Tour()
        {
            // The values are populated by SQLite-net and by downloads, and these are not meant to
            // raise change notifications; the flag is read by BaseModel.
            NotifyIfPropertiesChange = false;
        }
        #endregion

        #region Fields

        #region Primary Key
        /// <summary>
        /// <para>Downloaded: Id</para>
        /// <para>The unique identifier for the Tour.</para>
        /// <para>Uniquely identifies a Tour .</para>
        /// </summary>
        /// <seealso cref="Id"/>
        [PrimaryKey]
        [NotNull]
        [Column("Id")]
        public byte[] Id_raw { get; set; }
        /// <summary>
        /// Id is the Guid view of Id_raw, which is the column SQLite-net stores; [Ignore] keeps it
        /// from being mapped a second time as its own column.
        /// </summary>
        [Ignore]
        public Guid Id
        {
            get
            {
                // The first read of a record that has no key creates a new Guid and stores it
                // through the setter, so later reads return the same value; reading Id therefore
                // writes Id_raw.
                if (Id_raw == null)
                    return Id = Guid.NewGuid();
                // new Guid(byte[]) throws unless the array is exactly 16 bytes, so a stored key of
                // any other length fails here.
                return new Guid(Id_raw);
            }
            set
            {
               SetProperty(this.Id_raw, Id_ConvertToBytes(value), (val) => { Id_raw = val; }, ServiceDelivery_Tour.Id_PropertyName);
            }

        }
        /// <summary>
        /// ToByteArray gives the 16-byte form that new Guid(byte[]) reads back, so the two
        /// round-trip to the same Guid.
        /// </summary>
        public static byte[] Id_ConvertToBytes(Guid guid)
        {
          return guid.ToByteArray();
        }
        #endregion Primary Key
        #region Primary Keys
        /// <summary>
        /// <para>Downloaded: TourDefinitionId</para>
        /// <para>The unique identifier for the Tour.</para>
        /// <para />
        /// </summary>
        /// <seealso cref="TourDefinitionId"/>
        [NotNull]
        [Column("TourDefinitionId")]
        public byte[] TourDefinitionId_raw { get; set; }
        /// <summary>
        /// TourDefinitionId follows the same rules as Id: Guid in memory, 16 bytes in the
        /// TourDefinitionId column.
        /// </summary>
        [Ignore]
        public Guid TourDefinitionId
        {
            get
            {
                // A missing definition id is replaced with a fresh random Guid, which links to no
                // known definition; callers cannot tell that value from a downloaded one.
                if (TourDefinitionId_raw == null)
                    return TourDefinitionId = Guid.NewGuid();
                return new Guid(TourDefinitionId_raw);
            }
            set
            {
               SetProperty(this.TourDefinitionId_raw, TourDefinitionId_ConvertToBytes(value), (val) => { TourDefinitionId_raw = val; }, ServiceDelivery_Tour.TourDefinitionId_PropertyName);
            }

        }
        public static byte[] TourDefinitionId_ConvertToBytes(Guid guid)
        {
          return guid.ToByteArray();
        }
        #endregion Primary Keys
        #region Persisted fields
        /// <summary>
        /// <para>Downloaded: DutyId</para>
        /// <para>The unique identifier for a scheduled duty on which this item (Screen, Tour) is managed.</para>
        /// <para>The unique identifier for a scheduled Duty .</para>
        /// </summary>
        /// <seealso cref="DutyId"/>
        [Column("DutyId")]
        public Int32? DutyId
        {
            // Nullable because the column has no NotNull constraint; null means no duty is set.
            get { return DutyId_private; }
            set { SetProperty(this.DutyId_private, value, (val) => { DutyId_private = val; }, ServiceDelivery_Tour.DutyId_PropertyName); }
        }
        private Int32? DutyId_private = default(Int32?);
        /// <summary>
        /// <para>Evaluated: EmployeeId</para>
        /// <para>When using a duty template, the document or validated subject is delegated to the employee concerned in this item. </para>
        /// <para />
        /// <para> The employee filling this item is required, for example,to record the employee's name and supply an electronic signature.</para>
        /// <para>The Employee whose Duty it is to conduct this Tour.</para>
        /// </summary>
        /// <seealso cref="EmployeeId"/>
        [Column("EmployeeId")]
        public Int32? EmployeeId
        {
            get { return EmployeeId_private; }
            set { SetProperty(this.EmployeeId_private, value, (val) => { EmployeeId_private = val; }, ServiceDelivery_Tour.EmployeeId_PropertyName); }
        }
        private Int32? EmployeeId_private = default(Int32?);
        /// <summary>
        /// <para>Downloaded: StartDate</para>
        /// <para>The date time following clock on for a Duty, at which location, why and how the District Nurse spent this time on a home visit.</para>
        /// <para>The Date and Time that this Tour commenced.</para>
        /// </summary>
        /// <seealso cref="StartDate"/>
        [NotNull]
        [Column("StartDate")]
        public string StartDate_raw { get; set; }
        /// <summary>
        /// StartDate is persisted as text in StartDate_raw, which is the mapped column.
        /// </summary>
        [Ignore]
        public DateTime StartDate
        {
            get
            {
                // A record with no start text takes the local time of the first read and saves it,
                // so later reads return that same moment.
                if (StartDate_raw == null)
                    return StartDate = DateTime.Now;
                // DateTime.Parse uses the current culture; the stored text is always written with
                // the fixed pattern below, which parses back under common cultures.
                return DateTime.Parse(StartDate_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.StartDate_raw, StartDate_ConvertToString(value), (val) => { StartDate_raw = val; }, ServiceDelivery_Tour.StartDate_PropertyName);
            }

        }
        /// <summary>
        /// The fixed pattern keeps millisecond precision and sorts as text in time order; for
        /// example 5 March 2021 at 9:07:03.25 is written as "2021-03-05 09:07:03.250". Kind and
        /// offset are not stored, so the value is read back as an unspecified local time.
        /// </summary>
        public static string StartDate_ConvertToString(DateTime date)
        {
          // "HH" is the 24-hour clock; "hh" would lose the difference between morning and
          // afternoon.
          return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Downloaded: EndDate</para>
        /// <para>The Date and Time that this Tour ended.</para>
        /// </summary>
        /// <seealso cref="EndDate"/>
        [Column("EndDate")]
        public string EndDate_raw { get; set; }
        /// <summary>
        /// Unlike StartDate, a missing EndDate stays null instead of being filled in, so an
        /// unfinished tour reads back as having no end.
        /// </summary>
        [Ignore]
        public DateTime? EndDate
        {
            get
            {
                if (EndDate_raw == null)
                    return null;
                return DateTime.Parse(EndDate_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.EndDate_raw, EndDate_ConvertToString(value), (val) => { EndDate_raw = val; }, ServiceDelivery_Tour.EndDate_PropertyName);
            }

        }
        /// <summary>
        /// Null goes to null text so the column stays empty and the getter returns null again.
        /// </summary>
        public static string EndDate_ConvertToString(DateTime? date)
        {
          if (date==null)
            return null;
          return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Evaluated: Duration</para>
        /// <para>Duration of this performance in total minutes.</para>
        /// </summary>
        /// <seealso cref="Duration"/>
        [Column("Duration")]
        public Int32? Duration
        {
            // Duration is stored as given; nothing here computes it from StartDate and EndDate, so
            // the two may disagree.
            get { return Duration_private; }
            set { SetProperty(this.Duration_private, value, (val) => { Duration_private = val; }, ServiceDelivery_Tour.Duration_PropertyName); }
        }
        private Int32? Duration_private = default(Int32?);
        /// <summary>
        /// <para>Downloaded: Tour.Name</para>
        /// <para>The TourDefinition name as stored in the local database.</para>
        /// <para />
        /// <para>The name of the Tour.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionName"/>
        [Column("TourDefinitionName")]
        public string TourDefinitionName
        {
            get { return TourDefinitionName_private; }
            set { SetProperty(this.TourDefinitionName_private, value, (val) => { TourDefinitionName_private = val; }, ServiceDelivery_Tour.TourDefinitionName_PropertyName); }
        }
        private string TourDefinitionName_private = default(string);
        /// <summary>
        /// <para>Downloaded: Tour.Description</para>
        /// <para>The TourDefinition description as stored in the local database.</para>
        /// <para />
        /// <para>The description of the Tour.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionDescription"/>
        [Column("TourDefinitionDescription")]
        public string TourDefinitionDescription
        {
            get { return TourDefinitionDescription_private; }
            set { SetProperty(this.TourDefinitionDescription_private, value, (val) => { TourDefinitionDescription_private = val; }, ServiceDelivery_Tour.TourDefinitionDescription_PropertyName); }
        }
        private string TourDefinitionDescription_private = default(string);
        /// <summary>
        /// <para>Downloaded: TourDefinition.ExpectedDuration</para>
        /// <para>The Tour Definition's expected duration of this performance in total minutes.</para>
        /// <para />
        /// <para>The expected duration of this performance in total minutes.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionExpectedDuration"/>
        [Column("TourDefinitionExpectedDuration")]
        public Int32? TourDefinitionExpectedDuration
        {
            get { return TourDefinitionExpectedDuration_private; }
            set { SetProperty(this.TourDefinitionExpectedDuration_private, value, (val) => { TourDefinitionExpectedDuration_private = val; }, ServiceDelivery_Tour.TourDefinitionExpectedDuration_PropertyName); }
        }
        private Int32? TourDefinitionExpectedDuration_private = default(Int32?);
        /// <summary>
        /// <para>Downloaded: Tour.ScheduleType As an Integer</para>
        /// <para>The Type of schedule to use.</para>
        /// <para />
        /// <para>The Type of schedule used to hold the Tour during the day or shift.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionScheduleType"/>
        [Column("TourDefinitionScheduleType")]
        public Int32? TourDefinitionScheduleType
        {
            get { return TourDefinitionScheduleType_private; }
            set { SetProperty(this.TourDefinitionScheduleType_private, value, (val) => { TourDefinitionScheduleType_private = val; }, ServiceDelivery_Tour.TourDefinitionScheduleType_PropertyName); }
        }
        private Int32? TourDefinitionScheduleType_private = default(Int32?);
        /// <summary>
        /// <para>Downloaded: Tour.PreTime</para>
        /// <para>This date with short notice should be used as a trigger to warn the Tour`s assignee.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionPreTime"/>
        [Column("TourDefinitionPreTime")]
        public string TourDefinitionPreTime_raw { get; set; }
        /// <summary>
        /// PreTime, DueTime and PostTime use the same text format and null handling as EndDate.
        /// </summary>
        [Ignore]
        public DateTime? TourDefinitionPreTime
        {
            get
            {
                if (TourDefinitionPreTime_raw == null)
                    return null;
                return DateTime.Parse(TourDefinitionPreTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.TourDefinitionPreTime_raw, TourDefinitionPreTime_ConvertToString(value), (val) => { TourDefinitionPreTime_raw = val; }, ServiceDelivery_Tour.TourDefinitionPreTime_PropertyName);
            }

        }
        public static string TourDefinitionPreTime_ConvertToString(DateTime? date)
        {
          if (date==null)
            return null;
          return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Downloaded: Tour.DueTime</para>
        /// <para> Scheduled Date and Time of the performance to record.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionDueTime"/>
        [Column("TourDefinitionDueTime")]
        public string TourDefinitionDueTime_raw { get; set; }
        [Ignore]
        public DateTime? TourDefinitionDueTime
        {
            get
            {
                if (TourDefinitionDueTime_raw == null)
                    return null;
                return DateTime.Parse(TourDefinitionDueTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.TourDefinitionDueTime_raw, TourDefinitionDueTime_ConvertToString(value), (val) => { TourDefinitionDueTime_raw = val; }, ServiceDelivery_Tour.TourDefinitionDueTime_PropertyName);
            }

        }
        public static string TourDefinitionDueTime_ConvertToString(DateTime? date)
        {
          if (date==null)
            return null;
          return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Downloaded: Tour.PostTime</para>
        /// <para>Date when this Tour can automatically be closed up.</para>
        /// </summary>
        /// <seealso cref="TourDefinitionPostTime"/>
        [Column("TourDefinitionPostTime")]
        public string TourDefinitionPostTime_raw { get; set; }
        [Ignore]
        public DateTime? TourDefinitionPostTime
        {
            get
            {
                if (TourDefinitionPostTime_raw == null)
                    return null;
                return DateTime.Parse(TourDefinitionPostTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.TourDefinitionPostTime_raw, TourDefinitionPostTime_ConvertToString(value), (val) => { TourDefinitionPostTime_raw = val; }, ServiceDelivery_Tour.TourDefinitionPostTime_PropertyName);
            }

        }
        public static string TourDefinitionPostTime_ConvertToString(DateTime? date)
        {
          if (date==null)
            return null;
          return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion Persisted fields

        #endregion Fields

        #region Methods

        #region ToString
        /// <summary>
        /// Returns string that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        /// <seealso cref="System.Object.ToString"/>
        public override System.String ToString()
        {
            // Produces one pipe-delimited line with the fields in a fixed order and a trailing
            // pipe after the last one; a missing value leaves an empty slot, so the field count
            // never changes. For example, with only the ids and start set, the output is
            // id|defId|||start||||||||| with fourteen pipes.
            var result = new System.Text.StringBuilder();
            // Reading Id or TourDefinitionId here can assign new Guids when their raw bytes are
            // null, so calling ToString can change the record.
            result.Append(this.Id.ToString());
            result.Append("|");
            result.Append(this.TourDefinitionId.ToString());
            result.Append("|");
            if (this.DutyId.HasValue)
                result.Append(this.DutyId.ToString());
            result.Append("|");
            if (this.EmployeeId.HasValue)
                result.Append(this.EmployeeId.ToString());
            result.Append("|");
            // Reading StartDate can likewise store the current time when no start text is present.
            result.Append(StartDate_ConvertToString(this.StartDate));
            result.Append("|");
            if (this.EndDate.HasValue)
                result.Append(EndDate_ConvertToString(this.EndDate));
            result.Append("|");
            if (this.Duration.HasValue)
                result.Append(this.Duration.ToString());
            result.Append("|");
            // Text fields are written as is, so a name or description that contains "|" shifts
            // every later field for anyone who splits the line.
            if (this.TourDefinitionName != null)
                result.Append(this.TourDefinitionName.ToString());
            result.Append("|");
            if (this.TourDefinitionDescription != null)
                result.Append(this.TourDefinitionDescription.ToString());
            result.Append("|");
            if (this.TourDefinitionExpectedDuration.HasValue)
                result.Append(this.TourDefinitionExpectedDuration.ToString());
            result.Append("|");
            if (this.TourDefinitionScheduleType.HasValue)
                result.Append(this.TourDefinitionScheduleType.ToString());
            result.Append("|");
            if (this.TourDefinitionPreTime.HasValue)
                result.Append(TourDefinitionPreTime_ConvertToString(this.TourDefinitionPreTime));
            result.Append("|");
            if (this.TourDefinitionDueTime.HasValue)
                result.Append(TourDefinitionDueTime_ConvertToString(this.TourDefinitionDueTime));
            result.Append("|");
            if (this.TourDefinitionPostTime.HasValue)
                result.Append(TourDefinitionPostTime_ConvertToString(this.TourDefinitionPostTime));
            result.Append("|");
            return result.ToString ();
        }
        #endregion ToString

        #endregion Methods

        #region Properties Metadata

        /// <summary>
        /// These names are the keys passed to SetProperty; each must match its property's name for
        /// change notifications to identify the right member.
        /// </summary>
        public static string Id_PropertyName = "Id";

        public static string TourDefinitionId_PropertyName = "TourDefinitionId";

        public static string DutyId_PropertyName = "DutyId";

        public static string EmployeeId_PropertyName = "EmployeeId";

        public static string StartDate_PropertyName = "StartDate";

        public static string EndDate_PropertyName = "EndDate";

        public static string Duration_PropertyName = "Duration";

        public static string TourDefinitionName_PropertyName = "TourDefinitionName";

        public static string TourDefinitionDescription_PropertyName = "TourDefinitionDescription";

        public static string TourDefinitionExpectedDuration_PropertyName = "TourDefinitionExpectedDuration";

        public static string TourDefinitionScheduleType_PropertyName = "TourDefinitionScheduleType";

        public static string TourDefinitionPreTime_PropertyName = "TourDefinitionPreTime";

        public static string TourDefinitionDueTime_PropertyName = "TourDefinitionDueTime";

        public static string TourDefinitionPostTime_PropertyName = "TourDefinitionPostTime";
        #endregion Properties Metadata
    }

    /// <summary>
    /// This class maps to the same ServiceDelivery_Tour table but has only the columns up to
    /// Duration. The definition name, description, expected duration, schedule type and time window
    /// columns are not mapped here, and the rules for the shared members are the same as in
    /// ServiceDelivery_Tour.
    /// </summary>
    [Table("ServiceDelivery_Tour")]
    public class ServiceDelivery_TourV213 : BaseModel
    {
        #region Constructor
        /// <summary>
        /// Sets up the Table for SQLite and stops the OnPropertyChanged event firing from this object.
        /// </summary>
        public ServiceDelivery_TourV213()
        {
            NotifyIfPropertiesChange = false;
        }
        #endregion

        #region Fields

        #region Primary Key
        /// <summary>
        /// <para>Downloaded: Id</para>
        /// <para>The unique identifier for the Tour.</para>
        /// <para>Uniquely identifies a Tour .</para>
        /// </summary>
        /// <seealso cref="Id"/>
        [PrimaryKey]
        [NotNull]
        [Column("Id")]
        public byte[] Id_raw { get; set; }
        [Ignore]
        public Guid Id
        {
            get
            {
                if (Id_raw == null)
                    return Id = Guid.NewGuid();
                return new Guid(Id_raw);
            }
            set
            {
               SetProperty(this.Id_raw, Id_ConvertToBytes(value), (val) => { Id_raw = val; }, ServiceDelivery_TourV213.Id_PropertyName);
            }

        }
        public static byte[] Id_ConvertToBytes(Guid guid)
        {
          return guid.ToByteArray();
        }
        #endregion Primary Key
        #region Primary Keys
        /// <summary>
        /// <para>Downloaded: TourDefinitionId</para>
        /// <para>The unique identifier for the Tour.</para>
        /// <para />
        /// </summary>
        /// <seealso cref="TourDefinitionId"/>
        [NotNull]
        [Column("TourDefinitionId")]
        public byte[] TourDefinitionId_raw { get; set; }
        [Ignore]
        public Guid TourDefinitionId
        {
            get
            {
                if (TourDefinitionId_raw == null)
                    return TourDefinitionId = Guid.NewGuid();
                return new Guid(TourDefinitionId_raw);
            }
            set
            {
               SetProperty(this.TourDefinitionId_raw, TourDefinitionId_ConvertToBytes(value), (val) => { TourDefinitionId_raw = val; }, ServiceDelivery_TourV213.TourDefinitionId_PropertyName);
            }

        }
        public static byte[] TourDefinitionId_ConvertToBytes(Guid guid)
        {
          return guid.ToByteArray();
        }
        #endregion Primary Keys
        #region Persisted fields
        /// <summary>
        /// <para>Downloaded: DutyId</para>
        /// <para>The unique identifier for a scheduled duty on which this item (Screen, Tour) is managed.</para>
        /// <para>The unique identifier for a scheduled Duty .</para>
        /// </summary>
        /// <seealso cref="DutyId"/>
        [Column("DutyId")]
        public Int32? DutyId
        {
            get { return DutyId_private; }
            set { SetProperty(this.DutyId_private, value, (val) => { DutyId_private = val; }, ServiceDelivery_TourV213.DutyId_PropertyName); }
        }
        private Int32? DutyId_private = default(Int32?);
        /// <summary>
        /// <para>Evaluated: EmployeeId</para>
        /// <para>When using a duty template, the document or validated subject is delegated to the employee concerned in this item. </para>
        /// <para />
        /// <para> The employee filling this item is required, for example,to record the employee's name and supply an electronic signature.</para>
        /// <para>The Employee whose Duty it is to conduct this Tour.</para>
        /// </summary>
        /// <seealso cref="EmployeeId"/>
        [Column("EmployeeId")]
        public Int32? EmployeeId
        {
            get { return EmployeeId_private; }
            set { SetProperty(this.EmployeeId_private, value, (val) => { EmployeeId_private = val; }, ServiceDelivery_TourV213.EmployeeId_PropertyName); }
        }
        private Int32? EmployeeId_private = default(Int32?);
        /// <summary>
        /// <para>Downloaded: StartDate</para>
        /// <para>The date time following clock on for a Duty, at which location, why and how the District Nurse spent this time on a home visit.</para>
        /// <para>The Date and Time that this Tour commenced.</para>
        /// </summary>
        /// <seealso cref="StartDate"/>
        [NotNull]
        [Column("StartDate")]
        public string StartDate_raw { get; set; }
        [Ignore]
        public DateTime StartDate
        {
            get
            {
                if (StartDate_raw == null)
                    return StartDate = DateTime.Now;
                return DateTime.Parse(StartDate_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.StartDate_raw, StartDate_ConvertToString(value), (val) => { StartDate_raw = val; }, ServiceDelivery_TourV213.StartDate_PropertyName);
            }

        }
        public static string StartDate_ConvertToString(DateTime date)
        {
          return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Downloaded: EndDate</para>
        /// <para>The Date and Time that this Tour ended.</para>
        /// </summary>
        /// <seealso cref="EndDate"/>
        [Column("EndDate")]
        public string EndDate_raw { get; set; }
        [Ignore]
        public DateTime? EndDate
        {
            get
            {
                if (EndDate_raw == null)
                    return null;
                return DateTime.Parse(EndDate_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
               SetProperty(this.EndDate_raw, EndDate_ConvertToString(value), (val) => { EndDate_raw = val; }, ServiceDelivery_TourV213.EndDate_PropertyName);
            }

        }
        public static string EndDate_ConvertToString(DateTime? date)
        {
          if (date==null)
            return null;
          return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// <para>Evaluated: Duration</para>
        /// <para>Duration of this performance in total minutes.</para>
        /// </summary>
        /// <seealso cref="Duration"/>
        [Column("Duration")]
        public Int32? Duration
        {
            get { return Duration_private; }
            set { SetProperty(this.Duration_private, value, (val) => { Duration_private = val; }, ServiceDelivery_TourV213.Duration_PropertyName); }
        }
        private Int32? Duration_private = default(Int32?);

        #endregion Persisted fields

        #endregion Fields

        #region Methods

        #region ToString
        /// <summary>
        /// Returns string that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        /// <seealso cref="System.Object.ToString"/>
        public override System.String ToString()
        {
            // Same layout as ServiceDelivery_Tour.ToString but ends after Duration, giving seven
            // slots and seven pipes.
            var result = new System.Text.StringBuilder();
            result.Append(this.Id.ToString());
            result.Append("|");
            result.Append(this.TourDefinitionId.ToString());
            result.Append("|");
            if (this.DutyId.HasValue)
                result.Append(this.DutyId.ToString());
            result.Append("|");
            if (this.EmployeeId.HasValue)
                result.Append(this.EmployeeId.ToString());
            result.Append("|");
            result.Append(StartDate_ConvertToString(this.StartDate));
            result.Append("|");
            if (this.EndDate.HasValue)
                result.Append(EndDate_ConvertToString(this.EndDate));
            result.Append("|");
            if (this.Duration.HasValue)
                result.Append(this.Duration.ToString());
            result.Append("|");
            return result.ToString ();
        }
        #endregion ToString

        #endregion Methods

        #region Properties Metadata

        public static string Id_PropertyName = "Id";

        public static string TourDefinitionId_PropertyName = "TourDefinitionId";

        public static string DutyId_PropertyName = "DutyId";

        public static string EmployeeId_PropertyName = "EmployeeId";

        public static string StartDate_PropertyName = "StartDate";

        public static string EndDate_PropertyName = "EndDate";

        public static string Duration_PropertyName = "Duration";
        #endregion Properties Metadata
    }
}
