/*
 * Maps one row of a SQLite table to an object through sqlite-net's attributes. The object holds a
 * tour definition's site, name, timing values, form link and two parallel groups of alerting and
 * escalation settings. Plain values sit in private backing fields behind properties whose setters
 * all go through the inherited SetProperty, passing the current value, the new value, a store
 * callback and a property-name string. Guid and DateTime values live in mapped raw columns as
 * 16-byte arrays or invariant-culture text. The typed properties over those columns are marked
 * Ignore and convert on every get and set. ToString flattens every column into one pipe-delimited
 * line in declaration order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using SQLite;

namespace BrivaVan.Models
{
    /// <summary>
    /// sqlite-net builds the table's columns from the class's public read-write properties and
    /// skips those marked Ignore, so each Guid and DateTime is stored once, in its raw form, and
    /// never a second time through its typed view.
    /// </summary>
    [Table("ServiceDelivery_TourDefinition")]
    public class ServiceDelivery_TourDefinition : BaseModel
    {
        #region Declare Model Properties

        // Backing variable
        private int SiteId_private;

        // Backing variable
        private string Name_private;

        // Backing variable
        private string Description_private;

        // Backing variable
        private string Notes_private;

        // Backing variable
        private bool FlexibleTour_private;

        // Backing variable
        private int? ExpectedDuration_private;

        // Backing variable
        private bool Inactive_private;

        // Backing variable
        private bool Scheduling_private;

        // Backing variable
        private int? FormId_private;

        // Backing variable
        private bool IsTouchAndGoTour_private;

        // Backing variable
        private bool RandomiseTour_private;

        // Backing variable
        private bool IsScorableForm_private;

        // Backing variable
        private bool? PassedFormEnableAlerting_private;

        // Backing variable
        private bool PassedFormEnableUserAlerting_private;

        // Backing variable
        private bool? PassedFormDeriveEscalationGroup_private;

        // Backing variable
        private bool? PassedFormDefineEscalationGroup_private;

        // Backing variable
        private int? PassedFormEscalationGroupId_private;

        // Backing variable
        private int? PassedFormEmailTemplateId_private;

        // Backing variable
        private bool PassedFormContactEnableAlerting_private;

        // Backing variable
        private int? PassedFormContactEmailTemplateId_private;

        // Backing variable
        private bool? FailedFormEnableAlerting_private;

        // Backing variable
        private bool FailedFormEnableUserAlerting_private;

        // Backing variable
        private bool? FailedFormDeriveEscalationGroup_private;

        // Backing variable
        private bool? FailedFormDefineEscalationGroup_private;

        // Backing variable
        private int? FailedFormEscalationGroupId_private;

        // Backing variable
        private int? FailedFormEmailTemplateId_private;

        // Backing variable
        private bool FailedFormContactEnableAlerting_private;

        // Backing variable
        private int? FailedFormContactEmailTemplateId_private;

        // Backing variable
        private byte TourType_private;
        #endregion
        #region Constructors/Deconstructors
        /// <summary>
        /// sqlite-net needs this parameterless constructor to create instances when it reads rows;
        /// the BaseModel constructor runs first, then the flag below is set.
        /// </summary>
        public ServiceDelivery_TourDefinition()
            : base()
        {
            // The inherited NotifyIfPropertiesChange flag is switched off before any property is
            // assigned, so the setters sqlite-net calls while loading a row already run with it
            // off; how SetProperty reads this flag is decided in BaseModel.
            this.NotifyIfPropertiesChange = false;
        }
        #endregion

        // Properties

        #region Public Properties

        ///<summary>
        /// Id
        ///</summary>
        public static string Id_PropertyName = "Id";
        /// <summary>
        /// This primary key column holds the Guid as the 16 bytes from Guid.ToByteArray. sqlite-net
        /// reads and writes this property directly, bypassing SetProperty, and anything assigned
        /// here must be exactly 16 bytes, because the Id getter hands it to the Guid(byte[])
        /// constructor, which throws on any other length.
        /// </summary>
        [PrimaryKey, NotNull, Column("Id")]
        public byte[] Id_raw { get; set; }
        /// <summary>
        /// This typed view of Id_raw is excluded from mapping; it has no field of its own and
        /// converts on every access.
        /// </summary>
        [Ignore]
        public Guid Id
        {
            get
            {
                // An object with no stored key gets a fresh random Guid on its first read: the
                // assignment runs the setter below, and the assignment expression itself yields
                // the new Guid, which is what gets returned. Any read of Id, including the one
                // inside ToString, therefore gives an unkeyed object its key.
                if(this.Id_raw == null)
                    return this.Id = Guid.NewGuid();
                // ToByteArray writes the first three groups little-endian and this constructor
                // reads them back the same way, so the round trip returns the same Guid even
                // though the stored bytes are not in the order of its hyphenated text.
                return new Guid(this.Id_raw);
            }
            set
            {
                // The Guid is converted to bytes first, and SetProperty then receives the current
                // raw array and the new array; the store callback is the only path by which this
                // setter writes Id_raw.
                this.SetProperty(
                    backingStore: Id_raw,
                    value: Id_ConvertToBytes(value),
                    storeValue: (val) => this.Id_raw = val,
                    propertyName: Id_PropertyName);
            }
        }
        /// <summary>
        /// Each call returns a new 16-byte array; because it is public and static, code outside an
        /// instance can produce the same byte layout the key column holds.
        /// </summary>
        public static byte[] Id_ConvertToBytes(Guid guid)
        { return guid.ToByteArray(); }            


        ///<summary>
        /// SiteId
        ///</summary>
        public static string SiteId_PropertyName = "SiteId";
        /// <summary>
        /// An int can't be null, so a SiteId never assigned is stored as 0 and still satisfies the
        /// NOT NULL column.
        /// </summary>
        [NotNull, Column("SiteId")]
        public int SiteId
        {
            get { return this.SiteId_private; }
            set
            {
                // Like every plain property in this class, this setter passes SetProperty the
                // current backing value, the new value, a lambda that writes the backing field,
                // and the name string declared above; whether and when the field is written is
                // left to SetProperty.
                this.SetProperty(
                    backingStore: this.SiteId_private,
                    value: value,
                    storeValue: (val) => this.SiteId_private = val,
                    propertyName: SiteId_PropertyName);
            }
        }

        ///<summary>
        /// Name
        ///</summary>
        public static string Name_PropertyName = "Name";
        /// <summary>
        /// NotNull makes this column NOT NULL in a table created from the class, so inserting a row
        /// with a null Name fails; ToString also calls Name.ToString without a null check.
        /// </summary>
        [NotNull, Column("Name")]
        public string Name
        {
            get { return this.Name_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.Name_private,
                    value: value,
                    storeValue: (val) => this.Name_private = val,
                    propertyName: Name_PropertyName);
            }
        }

        ///<summary>
        /// Description
        ///</summary>
        public static string Description_PropertyName = "Description";
        /// <summary>
        /// Description follows the same rule as Name: it is NOT NULL in the table and appended by
        /// ToString without a null check, so it must hold a string, possibly empty, before either
        /// happens.
        /// </summary>
        [NotNull, Column("Description")]
        public string Description
        {
            get { return this.Description_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.Description_private,
                    value: value,
                    storeValue: (val) => this.Description_private = val,
                    propertyName: Description_PropertyName);
            }
        }

        ///<summary>
        /// Notes
        ///</summary>
        public static string Notes_PropertyName = "Notes";
        /// <summary>
        /// Without NotNull, a null Notes is stored as SQL NULL and shows up as an empty field in
        /// ToString.
        /// </summary>
        [Column("Notes")]
        public string Notes
        {
            get { return this.Notes_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.Notes_private,
                    value: value,
                    storeValue: (val) => this.Notes_private = val,
                    propertyName: Notes_PropertyName);
            }
        }

        ///<summary>
        /// FlexibleTour
        ///</summary>
        public static string FlexibleTour_PropertyName = "FlexibleTour";
        /// <summary>
        /// sqlite-net stores a bool column as the integer 0 or 1, and a new object starts with
        /// false here and in every other plain bool.
        /// </summary>
        [NotNull, Column("FlexibleTour")]
        public bool FlexibleTour
        {
            get { return this.FlexibleTour_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FlexibleTour_private,
                    value: value,
                    storeValue: (val) => this.FlexibleTour_private = val,
                    propertyName: FlexibleTour_PropertyName);
            }
        }

        ///<summary>
        /// ExpectedDuration
        ///</summary>
        public static string ExpectedDuration_PropertyName = "ExpectedDuration";
        /// <summary>
        /// Null means no value is stored and leaves an empty field in ToString, while 0 is a real
        /// value and prints as 0.
        /// </summary>
        [Column("ExpectedDuration")]
        public int? ExpectedDuration
        {
            get { return this.ExpectedDuration_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.ExpectedDuration_private,
                    value: value,
                    storeValue: (val) => this.ExpectedDuration_private = val,
                    propertyName: ExpectedDuration_PropertyName);
            }
        }

        ///<summary>
        /// Inactive
        ///</summary>
        public static string Inactive_PropertyName = "Inactive";
        /// <summary>
        /// Inactive is a plain bool in a NOT NULL column, so a new definition reads as not inactive
        /// until it is set.
        /// </summary>
        [NotNull, Column("Inactive")]
        public bool Inactive
        {
            get { return this.Inactive_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.Inactive_private,
                    value: value,
                    storeValue: (val) => this.Inactive_private = val,
                    propertyName: Inactive_PropertyName);
            }
        }

        ///<summary>
        /// Scheduling
        ///</summary>
        public static string Scheduling_PropertyName = "Scheduling";
        /// <summary>
        /// Scheduling uses the same NOT NULL integer storage as the other plain flags and has no
        /// link to the three time columns in this class.
        /// </summary>
        [NotNull, Column("Scheduling")]
        public bool Scheduling
        {
            get { return this.Scheduling_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.Scheduling_private,
                    value: value,
                    storeValue: (val) => this.Scheduling_private = val,
                    propertyName: Scheduling_PropertyName);
            }
        }

        ///<summary>
        /// PreTime
        ///</summary>
        public static string PreTime_PropertyName = "PreTime";
        /// <summary>
        /// The time is stored as text rather than in a date column; sqlite-net reads and writes
        /// this raw string, and the PreTime property below parses and formats it.
        /// </summary>
        [Column("PreTime")]
        public string PreTime_raw { get; set; }
        [Ignore]
        public DateTime? PreTime
        {
            get
            {
                // A null column means no time. The getter does no caching, so each read parses the
                // text again, and text that DateTime.Parse rejects throws FormatException here
                // rather than when the row is loaded.
                if(this.PreTime_raw == null)
                    return null;
                // Parsing uses the invariant culture. The stored text carries no offset, so the
                // result comes back with an unspecified Kind whatever Kind was written.
                return DateTime.Parse(this.PreTime_raw, CultureInfo.InvariantCulture);
            }
            set
            {
                // The value is formatted before SetProperty sees it, so SetProperty gets the
                // current raw text and the new text rather than DateTime values, and both are
                // already cut to milliseconds.
                this.SetProperty(
                    backingStore: PreTime_raw,
                    value: PreTime_ConvertToString(value),
                    storeValue: (val) => this.PreTime_raw = val,
                    propertyName: PreTime_PropertyName);
            }
        }
        /// <summary>
        /// The format is fixed-width, year-first, 24-hour and invariant, so stored texts for years
        /// 1 to 9999 sort as text in time order and parse back whatever the device culture. Only
        /// three fraction digits are kept: 14:05:09.1234567 is written as 14:05:09.123, losing
        /// 0.4567 ms. Kind is not written, so a UTC value and a local value with the same clock
        /// reading give the same text.
        /// </summary>
        public static string PreTime_ConvertToString(DateTime? date)
        {
            // A null input gives a null output, so clearing the property stores SQL NULL.
            if(!date.HasValue)
                return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }            

        ///<summary>
        /// DueTime
        ///</summary>
        public static string DueTime_PropertyName = "DueTime";
        /// <summary>
        /// DueTime uses the same storage scheme as PreTime: invariant text, null for no value,
        /// parsed again on each read.
        /// </summary>
        [Column("DueTime")]
        public string DueTime_raw { get; set; }
        [Ignore]
        public DateTime? DueTime
        {
            get
            {
                if(this.DueTime_raw == null)
                    return null;
                // Text written through DueTime_ConvertToString always parses back, so a
                // FormatException here means the raw column was assigned directly with some other
                // text.
                return DateTime.Parse(this.DueTime_raw, CultureInfo.InvariantCulture);
            }
            set
            {
                this.SetProperty(
                    backingStore: DueTime_raw,
                    value: DueTime_ConvertToString(value),
                    storeValue: (val) => this.DueTime_raw = val,
                    propertyName: DueTime_PropertyName);
            }
        }
        /// <summary>
        /// ToString also calls this converter, so its output is both the stored text and the text
        /// ToString prints for DueTime.
        /// </summary>
        public static string DueTime_ConvertToString(DateTime? date)
        {
            if(!date.HasValue)
                return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }            

        ///<summary>
        /// PostTime
        ///</summary>
        public static string PostTime_PropertyName = "PostTime";
        /// <summary>
        /// PostTime is the third time column, with the same text format, millisecond truncation and
        /// null handling as PreTime and DueTime.
        /// </summary>
        [Column("PostTime")]
        public string PostTime_raw { get; set; }
        [Ignore]
        public DateTime? PostTime
        {
            get
            {
                if(this.PostTime_raw == null)
                    return null;
                // Each read parses the raw text again, so changing PostTime_raw directly is seen
                // at once through PostTime.
                return DateTime.Parse(this.PostTime_raw, CultureInfo.InvariantCulture);
            }
            set
            {
                this.SetProperty(
                    backingStore: PostTime_raw,
                    value: PostTime_ConvertToString(value),
                    storeValue: (val) => this.PostTime_raw = val,
                    propertyName: PostTime_PropertyName);
            }
        }
        /// <summary>
        /// A null input gives a null output, and any value is written with exactly three fraction
        /// digits and no Kind.
        /// </summary>
        public static string PostTime_ConvertToString(DateTime? date)
        {
            if(!date.HasValue)
                return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }            

        ///<summary>
        /// FormId
        ///</summary>
        public static string FormId_PropertyName = "FormId";
        /// <summary>
        /// The number is stored as given or as NULL; nothing in this class checks it against any
        /// other value.
        /// </summary>
        [Column("FormId")]
        public int? FormId
        {
            get { return this.FormId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FormId_private,
                    value: value,
                    storeValue: (val) => this.FormId_private = val,
                    propertyName: FormId_PropertyName);
            }
        }

        ///<summary>
        /// CurrentPublishedId
        ///</summary>
        public static string CurrentPublishedId_PropertyName = "CurrentPublishedId";
        /// <summary>
        /// This optional Guid is stored as 16 bytes or as NULL; unlike Id, a null here stays null
        /// on read and is never generated.
        /// </summary>
        [Column("CurrentPublishedId")]
        public byte[] CurrentPublishedId_raw { get; set; }
        [Ignore]
        public Guid? CurrentPublishedId
        {
            get
            {
                if(this.CurrentPublishedId_raw == null)
                    return null;
                // A non-null array must be exactly 16 bytes, or the Guid constructor throws on
                // read.
                return new Guid(this.CurrentPublishedId_raw);
            }
            set
            {
                this.SetProperty(
                    backingStore: CurrentPublishedId_raw,
                    value: CurrentPublishedId_ConvertToBytes(value),
                    storeValue: (val) => this.CurrentPublishedId_raw = val,
                    propertyName: CurrentPublishedId_PropertyName);
            }
        }
        /// <summary>
        /// A null input maps to a null array, so the column holds SQL NULL; any Guid value becomes
        /// a new 16-byte array in the same layout as Id_raw.
        /// </summary>
        public static byte[] CurrentPublishedId_ConvertToBytes(Guid? guid)
        {
            if(!guid.HasValue)
                return null;
            return guid.Value.ToByteArray();
        }            

        ///<summary>
        /// IsTouchAndGoTour
        ///</summary>
        public static string IsTouchAndGoTour_PropertyName = "IsTouchAndGoTour";
        [NotNull, Column("IsTouchAndGoTour")]
        public bool IsTouchAndGoTour
        {
            get { return this.IsTouchAndGoTour_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.IsTouchAndGoTour_private,
                    value: value,
                    storeValue: (val) => this.IsTouchAndGoTour_private = val,
                    propertyName: IsTouchAndGoTour_PropertyName);
            }
        }

        ///<summary>
        /// RandomiseTour
        ///</summary>
        public static string RandomiseTour_PropertyName = "RandomiseTour";
        [NotNull, Column("RandomiseTour")]
        public bool RandomiseTour
        {
            get { return this.RandomiseTour_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.RandomiseTour_private,
                    value: value,
                    storeValue: (val) => this.RandomiseTour_private = val,
                    propertyName: RandomiseTour_PropertyName);
            }
        }

        ///<summary>
        /// IsScorableForm
        ///</summary>
        public static string IsScorableForm_PropertyName = "IsScorableForm";
        /// <summary>
        /// IsScorableForm is a plain bool in a NOT NULL column, so it is never null and defaults to
        /// false; the class links it to none of the passed-form or failed-form settings.
        /// </summary>
        [NotNull, Column("IsScorableForm")]
        public bool IsScorableForm
        {
            get { return this.IsScorableForm_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.IsScorableForm_private,
                    value: value,
                    storeValue: (val) => this.IsScorableForm_private = val,
                    propertyName: IsScorableForm_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormEnableAlerting
        ///</summary>
        public static string PassedFormEnableAlerting_PropertyName = "PassedFormEnableAlerting";
        /// <summary>
        /// This starts the passed-form settings. Each of the eight Passed properties has a Failed
        /// twin below with the same type and the same NotNull choice, and ToString prints the two
        /// groups in the same order. This flag is a bool? with no NotNull, so it has three states:
        /// null, true or false.
        /// </summary>
        [Column("PassedFormEnableAlerting")]
        public bool? PassedFormEnableAlerting
        {
            get { return this.PassedFormEnableAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormEnableAlerting_private,
                    value: value,
                    storeValue: (val) => this.PassedFormEnableAlerting_private = val,
                    propertyName: PassedFormEnableAlerting_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormEnableUserAlerting
        ///</summary>
        public static string PassedFormEnableUserAlerting_PropertyName = "PassedFormEnableUserAlerting";
        /// <summary>
        /// Unlike the nullable flag above, this is a plain bool with NotNull, so it is never null
        /// and starts false.
        /// </summary>
        [NotNull, Column("PassedFormEnableUserAlerting")]
        public bool PassedFormEnableUserAlerting
        {
            get { return this.PassedFormEnableUserAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormEnableUserAlerting_private,
                    value: value,
                    storeValue: (val) => this.PassedFormEnableUserAlerting_private = val,
                    propertyName: PassedFormEnableUserAlerting_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormDeriveEscalationGroup
        ///</summary>
        public static string PassedFormDeriveEscalationGroup_PropertyName = "PassedFormDeriveEscalationGroup";
        /// <summary>
        /// Nothing in this class ties the Derive and Define flags to each other or to
        /// PassedFormEscalationGroupId, so any combination, including both true, is stored as
        /// given.
        /// </summary>
        [Column("PassedFormDeriveEscalationGroup")]
        public bool? PassedFormDeriveEscalationGroup
        {
            get { return this.PassedFormDeriveEscalationGroup_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormDeriveEscalationGroup_private,
                    value: value,
                    storeValue: (val) => this.PassedFormDeriveEscalationGroup_private = val,
                    propertyName: PassedFormDeriveEscalationGroup_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormDefineEscalationGroup
        ///</summary>
        public static string PassedFormDefineEscalationGroup_PropertyName = "PassedFormDefineEscalationGroup";
        [Column("PassedFormDefineEscalationGroup")]
        public bool? PassedFormDefineEscalationGroup
        {
            get { return this.PassedFormDefineEscalationGroup_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormDefineEscalationGroup_private,
                    value: value,
                    storeValue: (val) => this.PassedFormDefineEscalationGroup_private = val,
                    propertyName: PassedFormDefineEscalationGroup_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormEscalationGroupId
        ///</summary>
        public static string PassedFormEscalationGroupId_PropertyName = "PassedFormEscalationGroupId";
        /// <summary>
        /// The number is stored as given or as NULL, whatever the Derive and Define flags hold.
        /// </summary>
        [Column("PassedFormEscalationGroupId")]
        public int? PassedFormEscalationGroupId
        {
            get { return this.PassedFormEscalationGroupId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormEscalationGroupId_private,
                    value: value,
                    storeValue: (val) => this.PassedFormEscalationGroupId_private = val,
                    propertyName: PassedFormEscalationGroupId_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormEmailTemplateId
        ///</summary>
        public static string PassedFormEmailTemplateId_PropertyName = "PassedFormEmailTemplateId";
        [Column("PassedFormEmailTemplateId")]
        public int? PassedFormEmailTemplateId
        {
            get { return this.PassedFormEmailTemplateId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormEmailTemplateId_private,
                    value: value,
                    storeValue: (val) => this.PassedFormEmailTemplateId_private = val,
                    propertyName: PassedFormEmailTemplateId_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormContactEnableAlerting
        ///</summary>
        public static string PassedFormContactEnableAlerting_PropertyName = "PassedFormContactEnableAlerting";
        /// <summary>
        /// This is the one non-nullable flag of the passed-form contact settings; the template
        /// number after it stays nullable and is stored independently of it.
        /// </summary>
        [NotNull, Column("PassedFormContactEnableAlerting")]
        public bool PassedFormContactEnableAlerting
        {
            get { return this.PassedFormContactEnableAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormContactEnableAlerting_private,
                    value: value,
                    storeValue: (val) => this.PassedFormContactEnableAlerting_private = val,
                    propertyName: PassedFormContactEnableAlerting_PropertyName);
            }
        }

        ///<summary>
        /// PassedFormContactEmailTemplateId
        ///</summary>
        public static string PassedFormContactEmailTemplateId_PropertyName = "PassedFormContactEmailTemplateId";
        [Column("PassedFormContactEmailTemplateId")]
        public int? PassedFormContactEmailTemplateId
        {
            get { return this.PassedFormContactEmailTemplateId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.PassedFormContactEmailTemplateId_private,
                    value: value,
                    storeValue: (val) => this.PassedFormContactEmailTemplateId_private = val,
                    propertyName: PassedFormContactEmailTemplateId_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormEnableAlerting
        ///</summary>
        public static string FailedFormEnableAlerting_PropertyName = "FailedFormEnableAlerting";
        /// <summary>
        /// This failed-form counterpart of PassedFormEnableAlerting has the same nullable
        /// three-state storage and an empty ToString field for null.
        /// </summary>
        [Column("FailedFormEnableAlerting")]
        public bool? FailedFormEnableAlerting
        {
            get { return this.FailedFormEnableAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormEnableAlerting_private,
                    value: value,
                    storeValue: (val) => this.FailedFormEnableAlerting_private = val,
                    propertyName: FailedFormEnableAlerting_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormEnableUserAlerting
        ///</summary>
        public static string FailedFormEnableUserAlerting_PropertyName = "FailedFormEnableUserAlerting";
        [NotNull, Column("FailedFormEnableUserAlerting")]
        public bool FailedFormEnableUserAlerting
        {
            get { return this.FailedFormEnableUserAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormEnableUserAlerting_private,
                    value: value,
                    storeValue: (val) => this.FailedFormEnableUserAlerting_private = val,
                    propertyName: FailedFormEnableUserAlerting_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormDeriveEscalationGroup
        ///</summary>
        public static string FailedFormDeriveEscalationGroup_PropertyName = "FailedFormDeriveEscalationGroup";
        /// <summary>
        /// As with the passed-form pair, the Derive and Define flags are stored independently, with
        /// no check between them or against FailedFormEscalationGroupId.
        /// </summary>
        [Column("FailedFormDeriveEscalationGroup")]
        public bool? FailedFormDeriveEscalationGroup
        {
            get { return this.FailedFormDeriveEscalationGroup_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormDeriveEscalationGroup_private,
                    value: value,
                    storeValue: (val) => this.FailedFormDeriveEscalationGroup_private = val,
                    propertyName: FailedFormDeriveEscalationGroup_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormDefineEscalationGroup
        ///</summary>
        public static string FailedFormDefineEscalationGroup_PropertyName = "FailedFormDefineEscalationGroup";
        [Column("FailedFormDefineEscalationGroup")]
        public bool? FailedFormDefineEscalationGroup
        {
            get { return this.FailedFormDefineEscalationGroup_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormDefineEscalationGroup_private,
                    value: value,
                    storeValue: (val) => this.FailedFormDefineEscalationGroup_private = val,
                    propertyName: FailedFormDefineEscalationGroup_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormEscalationGroupId
        ///</summary>
        public static string FailedFormEscalationGroupId_PropertyName = "FailedFormEscalationGroupId";
        [Column("FailedFormEscalationGroupId")]
        public int? FailedFormEscalationGroupId
        {
            get { return this.FailedFormEscalationGroupId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormEscalationGroupId_private,
                    value: value,
                    storeValue: (val) => this.FailedFormEscalationGroupId_private = val,
                    propertyName: FailedFormEscalationGroupId_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormEmailTemplateId
        ///</summary>
        public static string FailedFormEmailTemplateId_PropertyName = "FailedFormEmailTemplateId";
        [Column("FailedFormEmailTemplateId")]
        public int? FailedFormEmailTemplateId
        {
            get { return this.FailedFormEmailTemplateId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormEmailTemplateId_private,
                    value: value,
                    storeValue: (val) => this.FailedFormEmailTemplateId_private = val,
                    propertyName: FailedFormEmailTemplateId_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormContactEnableAlerting
        ///</summary>
        public static string FailedFormContactEnableAlerting_PropertyName = "FailedFormContactEnableAlerting";
        /// <summary>
        /// This plain NOT NULL bool defaults to false, matching PassedFormContactEnableAlerting.
        /// </summary>
        [NotNull, Column("FailedFormContactEnableAlerting")]
        public bool FailedFormContactEnableAlerting
        {
            get { return this.FailedFormContactEnableAlerting_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormContactEnableAlerting_private,
                    value: value,
                    storeValue: (val) => this.FailedFormContactEnableAlerting_private = val,
                    propertyName: FailedFormContactEnableAlerting_PropertyName);
            }
        }

        ///<summary>
        /// FailedFormContactEmailTemplateId
        ///</summary>
        public static string FailedFormContactEmailTemplateId_PropertyName = "FailedFormContactEmailTemplateId";
        [Column("FailedFormContactEmailTemplateId")]
        public int? FailedFormContactEmailTemplateId
        {
            get { return this.FailedFormContactEmailTemplateId_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.FailedFormContactEmailTemplateId_private,
                    value: value,
                    storeValue: (val) => this.FailedFormContactEmailTemplateId_private = val,
                    propertyName: FailedFormContactEmailTemplateId_PropertyName);
            }
        }

        ///<summary>
        /// TourType
        ///</summary>
        public static string TourType_PropertyName = "TourType";
        /// <summary>
        /// TourType is stored as a single byte from 0 to 255; ToString prints it as a decimal
        /// number.
        /// </summary>
        [NotNull, Column("TourType")]
        public byte TourType
        {
            get { return this.TourType_private; }
            set
            {
                this.SetProperty(
                    backingStore: this.TourType_private,
                    value: value,
                    storeValue: (val) => this.TourType_private = val,
                    propertyName: TourType_PropertyName);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// ToString builds one pipe-delimited line of all 34 columns in declaration order, each
        /// followed by a pipe, so the result always contains 34 pipes and ends with one. It reads
        /// the typed views rather than the raw columns, so Guids print in hyphenated form and times
        /// in the storage text format.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            // Reading Id gives an unkeyed object a new key through its getter, so calling ToString
            // can assign Id_raw.
            builder.Append(Id.ToString());
            builder.Append("|");
            builder.Append(SiteId.ToString());
            builder.Append("|");
            // Name and Description are appended without a null check, so both must be non-null
            // when this runs, as their NOT NULL columns already require for stored rows.
            builder.Append(Name.ToString());
            builder.Append("|");
            builder.Append(Description.ToString());
            builder.Append("|");
            // An absent optional value appends nothing and leaves an empty field. With Description
            // "D", Notes null, FlexibleTour false and ExpectedDuration 30, this stretch prints
            // D||False|30|.
            if(Notes != null)
                builder.Append(Notes.ToString());
            builder.Append("|");
            // A plain bool prints True or False through bool.ToString.
            builder.Append(FlexibleTour.ToString());
            builder.Append("|");
            if(ExpectedDuration.HasValue)
                builder.Append(ExpectedDuration.ToString());
            builder.Append("|");
            builder.Append(Inactive.ToString());
            builder.Append("|");
            builder.Append(Scheduling.ToString());
            builder.Append("|");
            // Times go through the same converter as their column, so the field shows three
            // fraction digits. Reading PreTime parses the raw text again and throws on text that
            // Parse rejects.
            if(PreTime.HasValue)
                builder.Append(PreTime_ConvertToString(PreTime));
            builder.Append("|");
            if(DueTime.HasValue)
                builder.Append(DueTime_ConvertToString(DueTime));
            builder.Append("|");
            if(PostTime.HasValue)
                builder.Append(PostTime_ConvertToString(PostTime));
            builder.Append("|");
            if(FormId.HasValue)
                builder.Append(FormId.ToString());
            builder.Append("|");
            // When present, a nullable Guid prints in the default 36-character hyphenated
            // lowercase form.
            if(CurrentPublishedId.HasValue)
                builder.Append(CurrentPublishedId.ToString());
            builder.Append("|");
            builder.Append(IsTouchAndGoTour.ToString());
            builder.Append("|");
            builder.Append(RandomiseTour.ToString());
            builder.Append("|");
            builder.Append(IsScorableForm.ToString());
            builder.Append("|");
            // A nullable bool prints True or False when set and nothing when null, so an empty
            // field here means null, not false.
            if(PassedFormEnableAlerting.HasValue)
                builder.Append(PassedFormEnableAlerting.ToString());
            builder.Append("|");
            builder.Append(PassedFormEnableUserAlerting.ToString());
            builder.Append("|");
            if(PassedFormDeriveEscalationGroup.HasValue)
                builder.Append(PassedFormDeriveEscalationGroup.ToString());
            builder.Append("|");
            if(PassedFormDefineEscalationGroup.HasValue)
                builder.Append(PassedFormDefineEscalationGroup.ToString());
            builder.Append("|");
            if(PassedFormEscalationGroupId.HasValue)
                builder.Append(PassedFormEscalationGroupId.ToString());
            builder.Append("|");
            if(PassedFormEmailTemplateId.HasValue)
                builder.Append(PassedFormEmailTemplateId.ToString());
            builder.Append("|");
            builder.Append(PassedFormContactEnableAlerting.ToString());
            builder.Append("|");
            if(PassedFormContactEmailTemplateId.HasValue)
                builder.Append(PassedFormContactEmailTemplateId.ToString());
            builder.Append("|");
            // The failed-form fields follow in the same order as the passed-form ones, eight in
            // each group, so one group's position in the line gives the other's.
            if(FailedFormEnableAlerting.HasValue)
                builder.Append(FailedFormEnableAlerting.ToString());
            builder.Append("|");
            builder.Append(FailedFormEnableUserAlerting.ToString());
            builder.Append("|");
            if(FailedFormDeriveEscalationGroup.HasValue)
                builder.Append(FailedFormDeriveEscalationGroup.ToString());
            builder.Append("|");
            if(FailedFormDefineEscalationGroup.HasValue)
                builder.Append(FailedFormDefineEscalationGroup.ToString());
            builder.Append("|");
            if(FailedFormEscalationGroupId.HasValue)
                builder.Append(FailedFormEscalationGroupId.ToString());
            builder.Append("|");
            if(FailedFormEmailTemplateId.HasValue)
                builder.Append(FailedFormEmailTemplateId.ToString());
            builder.Append("|");
            builder.Append(FailedFormContactEnableAlerting.ToString());
            builder.Append("|");
            if(FailedFormContactEmailTemplateId.HasValue)
                builder.Append(FailedFormContactEmailTemplateId.ToString());
            builder.Append("|");
            // TourType is the last field and is still followed by a pipe, so splitting the result
            // on the pipe character gives one extra empty piece at the end.
            builder.Append(TourType.ToString());
            builder.Append("|");

            return builder.ToString();
        }

        #endregion
    }
}
