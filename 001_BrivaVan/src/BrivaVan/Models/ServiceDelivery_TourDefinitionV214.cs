/*
 * Maps one row of a tour-definition table in SQLite to an object with change-tracked properties.
 * Each mapped property reads its own backing field or raw column and hands writes to the inherited
 * SetProperty, together with the current value, the new value, a lambda that stores it and the
 * property's name string. Guid and DateTime values are kept in byte-array and text columns;
 * [Ignore] wrapper properties convert to and from them on every get and set, using the static
 * converter methods. ToString flattens all fields, in declaration order, into one pipe-separated
 * line.
 */
using SQLite;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace BrivaVan.Models
{
    /// <summary>
    /// The table name is fixed here, so the class name can change without changing which table rows
    /// are read from or written to.
    /// </summary>
    [Table("ServiceDelivery_TourDefinition")]
    public class ServiceDelivery_TourDefinitionV214 : BaseModel
    {
        /// <summary>
        /// Runs for every instance, including those created when rows are loaded, so the inherited
        /// flag is already false before any property is assigned.
        /// </summary>
        public ServiceDelivery_TourDefinitionV214()
        {
            this.NotifyIfPropertiesChange = false;
        }

        /// <summary>
        /// The real key column: sixteen bytes from Guid.ToByteArray. The typed Id property below
        /// only converts to and from it.
        /// </summary>
        [PrimaryKey, NotNull]
        [Column("Id")]
        public Byte[] Id_raw { get; set; }
        /// <summary>
        /// Not mapped; reading it converts Id_raw, and writing it replaces Id_raw with the new
        /// Guid's bytes.
        /// </summary>
        [Ignore]
        public Guid Id
        {
            get
            {
                if (this.Id_raw == null)
                    return this.Id = Guid.NewGuid();
                // The Guid constructor needs exactly sixteen bytes and throws ArgumentException
                // for any other length, so a key column holding a shorter or longer blob fails
                // here.
                return new Guid(Id_raw);
            }
            set
            {
                this.SetProperty(this.Id_raw, Id_ConvertToBytes(value), val => this.Id_raw = val, Id_PropertyName);
            }
        }
        /// <summary>
        /// ToByteArray writes the first three groups little-endian, e.g.
        /// 00112233-4455-6677-8899-aabbccddeeff gives bytes 33 22 11 00 55 44 77 66 88 99 AA BB CC
        /// DD EE FF. new Guid(bytes) reverses this exactly, so the pair round-trips.
        /// </summary>
        public static Byte[] Id_ConvertToBytes(Guid guid)
        {
            return guid.ToByteArray();
        }
        /// <summary>
        /// The name string handed to SetProperty for Id; it matches the C# property name, not the
        /// column name Id_raw maps to.
        /// </summary>
        public static string Id_PropertyName = "Id";

        [NotNull]
        [Column("SiteId")]
        public Int32 SiteId
        {
            get { return this.SiteId_private; }
            // The same pattern as every plain property: current backing value, new value, a lambda
            // writing the backing field, and the static name. The mapper reads and writes through
            // this public property, not the private field.
            set { this.SetProperty(this.SiteId_private, value, val => this.SiteId_private = val, SiteId_PropertyName); }
        }
        /// <summary>
        /// Only the public property above is a column; this private field just holds its value.
        /// </summary>
        private Int32 SiteId_private; public static string SiteId_PropertyName = "SiteId";

        /// <summary>
        /// The column is NOT NULL, and ToString calls Name.ToString() directly, so an object with a
        /// null Name throws NullReferenceException there as well as failing on insert.
        /// </summary>
        [NotNull]
        [Column("Name")]
        public String Name
        {
            get { return this.Name_private; }
            set { this.SetProperty(this.Name_private, value, val => this.Name_private = val, Name_PropertyName); }
        }
        private String Name_private; public static string Name_PropertyName = "Name";

        /// <summary>
        /// Like Name, Description is NOT NULL and is dereferenced unguarded in ToString.
        /// </summary>
        [NotNull]
        [Column("Description")]
        public String Description
        {
            get { return this.Description_private; }
            set { this.SetProperty(this.Description_private, value, val => this.Description_private = val, Description_PropertyName); }
        }
        private String Description_private; public static string Description_PropertyName = "Description";

        /// <summary>
        /// The only text column besides the time columns that may hold NULL; ToString writes
        /// nothing between its pipes when it is null.
        /// </summary>
        [Column("Notes")]
        public String Notes
        {
            get { return this.Notes_private; }
            set { this.SetProperty(this.Notes_private, value, val => this.Notes_private = val, Notes_PropertyName); }
        }
        private String Notes_private; public static string Notes_PropertyName = "Notes";

        [NotNull]
        [Column("FlexibleTour")]
        public Boolean FlexibleTour
        {
            get { return this.FlexibleTour_private; }
            set { this.SetProperty(this.FlexibleTour_private, value, val => this.FlexibleTour_private = val, FlexibleTour_PropertyName); }
        }
        private Boolean FlexibleTour_private; public static string FlexibleTour_PropertyName = "FlexibleTour";

        /// <summary>
        /// Nullable: a NULL column reads back as no value, and ToString leaves its slot empty.
        /// </summary>
        [Column("ExpectedDuration")]
        public Int32? ExpectedDuration
        {
            get { return this.ExpectedDuration_private; }
            set { this.SetProperty(this.ExpectedDuration_private, value, val => this.ExpectedDuration_private = val, ExpectedDuration_PropertyName); }
        }
        private System.Nullable<Int32> ExpectedDuration_private; public static string ExpectedDuration_PropertyName = "ExpectedDuration";

        [NotNull]
        [Column("Inactive")]
        public Boolean Inactive
        {
            get { return this.Inactive_private; }
            set { this.SetProperty(this.Inactive_private, value, val => this.Inactive_private = val, Inactive_PropertyName); }
        }
        private Boolean Inactive_private; public static string Inactive_PropertyName = "Inactive";

        [NotNull]
        [Column("Scheduling")]
        public Boolean Scheduling
        {
            get { return this.Scheduling_private; }
            set { this.SetProperty(this.Scheduling_private, value, val => this.Scheduling_private = val, Scheduling_PropertyName); }
        }
        private Boolean Scheduling_private; public static string Scheduling_PropertyName = "Scheduling";

        /// <summary>
        /// The column is text. PreTime converts it to and from DateTime, and whatever string is
        /// stored here is what later reads will parse.
        /// </summary>
        [Column("PreTime")]
        public String PreTime_raw { get; set; }

        /// <summary>
        /// Not mapped. Each read parses the raw text again, so a string that DateTime.Parse cannot
        /// read throws FormatException on every access, and a null raw value reads as no value.
        /// </summary>
        [Ignore]
        public DateTime? PreTime
        {
            get
            {
                if (this.PreTime_raw == null)
                    return null;
                // The stored format has no offset or zone, so the result always has Kind
                // Unspecified; a Utc or Local value written through the setter comes back as
                // Unspecified, with the same clock digits and no conversion.
                return DateTime.Parse(this.PreTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                this.SetProperty(this.PreTime_raw, PreTime_ConvertToString(value), val => this.PreTime_raw = val, PreTime_PropertyName);
            }
        }
        /// <summary>
        /// Turns a nullable DateTime into storage text; no value gives null, so the column gets SQL
        /// NULL. Precision stops at milliseconds: a time 1234567 ticks past the second is written
        /// as .123 and reads back 1230000 ticks past it, dropping 4567 ticks.
        /// </summary>
        public static string PreTime_ConvertToString(DateTime? date)
        {
            if (!date.HasValue)
                return null;
            // A fixed-width, zero-padded, 24-hour, invariant-culture layout, so for years 1 to
            // 9999 the text sorts in the same order as the times. Comparing these strings in SQL
            // therefore orders them by time.
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string PreTime_PropertyName = "PreTime";

        [Column("DueTime")]
        public String DueTime_raw { get; set; }

        /// <summary>
        /// Same text storage, parsing and Kind rules as PreTime, on the DueTime column.
        /// </summary>
        [Ignore]
        public DateTime? DueTime
        {
            get
            {
                if (this.DueTime_raw == null)
                    return null;
                return DateTime.Parse(this.DueTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                this.SetProperty(this.DueTime_raw, DueTime_ConvertToString(value), val => this.DueTime_raw = val, DueTime_PropertyName);
            }
        }
        /// <summary>
        /// Same format and precision as PreTime_ConvertToString; the three converters must stay in
        /// step or the columns would hold different layouts.
        /// </summary>
        public static string DueTime_ConvertToString(DateTime? date)
        {
            if (!date.HasValue)
                return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string DueTime_PropertyName = "DueTime";

        [Column("PostTime")]
        public String PostTime_raw { get; set; }

        /// <summary>
        /// Same text storage, parsing and Kind rules as PreTime, on the PostTime column.
        /// </summary>
        [Ignore]
        public DateTime? PostTime
        {
            get
            {
                if (this.PostTime_raw == null)
                    return null;
                return DateTime.Parse(this.PostTime_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                this.SetProperty(this.PostTime_raw, PostTime_ConvertToString(value), val => this.PostTime_raw = val, PostTime_PropertyName);
            }
        }
        /// <summary>
        /// Identical to the other two time converters; null gives null, any value gives the
        /// millisecond text layout.
        /// </summary>
        public static string PostTime_ConvertToString(DateTime? date)
        {
            if (!date.HasValue)
                return null;
            return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string PostTime_PropertyName = "PostTime";

        /// <summary>
        /// Optional integer column; no value becomes SQL NULL and an empty slot in ToString.
        /// </summary>
        [Column("FormId")]
        public Int32? FormId
        {
            get { return this.FormId_private; }
            set { this.SetProperty(this.FormId_private, value, val => this.FormId_private = val, FormId_PropertyName); }
        }
        private System.Nullable<Int32> FormId_private; public static string FormId_PropertyName = "FormId";

        /// <summary>
        /// Optional key column stored as bytes; unlike Id_raw, it may be NULL.
        /// </summary>
        [Column("CurrentPublishedId")]
        public Byte[] CurrentPublishedId_raw { get; set; }
        /// <summary>
        /// Unlike Id, a null raw value reads as no value and nothing is generated, so reading this
        /// never changes the object.
        /// </summary>
        [Ignore]
        public Guid? CurrentPublishedId
        {
            get
            {
                if (this.CurrentPublishedId_raw == null)
                    return null;
                // A non-null blob must be exactly sixteen bytes, or the Guid constructor throws.
                return new Guid(CurrentPublishedId_raw);
            }
            set
            {
                this.SetProperty(this.CurrentPublishedId_raw, CurrentPublishedId_ConvertToBytes(value), val => this.CurrentPublishedId_raw = val, CurrentPublishedId_PropertyName);
            }
        }
        /// <summary>
        /// No value gives null, so clearing the property writes SQL NULL rather than an empty or
        /// zeroed blob.
        /// </summary>
        public static Byte[] CurrentPublishedId_ConvertToBytes(Guid? guid)
        {
            if (!guid.HasValue)
                return null;
            return guid.Value.ToByteArray();
        }
        public static string CurrentPublishedId_PropertyName = "CurrentPublishedId";

        /// <summary>
        /// NOT NULL booleans like this one start as false on a new object, so an insert stores
        /// false unless the property was set.
        /// </summary>
        [NotNull]
        [Column("IsTouchAndGoTour")]
        public Boolean IsTouchAndGoTour
        {
            get { return this.IsTouchAndGoTour_private; }
            set { this.SetProperty(this.IsTouchAndGoTour_private, value, val => this.IsTouchAndGoTour_private = val, IsTouchAndGoTour_PropertyName); }
        }
        private Boolean IsTouchAndGoTour_private; public static string IsTouchAndGoTour_PropertyName = "IsTouchAndGoTour";

        [NotNull]
        [Column("RandomiseTour")]
        public Boolean RandomiseTour
        {
            get { return this.RandomiseTour_private; }
            set { this.SetProperty(this.RandomiseTour_private, value, val => this.RandomiseTour_private = val, RandomiseTour_PropertyName); }
        }
        private Boolean RandomiseTour_private; public static string RandomiseTour_PropertyName = "RandomiseTour";

        [NotNull]
        [Column("IsScorableForm")]
        public Boolean IsScorableForm
        {
            get { return this.IsScorableForm_private; }
            set { this.SetProperty(this.IsScorableForm_private, value, val => this.IsScorableForm_private = val, IsScorableForm_PropertyName); }
        }
        private Boolean IsScorableForm_private; public static string IsScorableForm_PropertyName = "IsScorableForm";

        /// <summary>
        /// First of eight Passed-form settings; the Failed-form block below repeats the same eight
        /// columns with the same types. The nullable booleans allow three states (no value, true,
        /// false), which ToString shows as an empty slot, True or False.
        /// </summary>
        [Column("PassedFormEnableAlerting")]
        public Nullable<Boolean> PassedFormEnableAlerting
        {
            get { return this.PassedFormEnableAlerting_private; }
            set { this.SetProperty(this.PassedFormEnableAlerting_private, value, val => this.PassedFormEnableAlerting_private = val, PassedFormEnableAlerting_PropertyName); }
        }
        private Nullable<Boolean> PassedFormEnableAlerting_private; public static string PassedFormEnableAlerting_PropertyName = "PassedFormEnableAlerting";

        /// <summary>
        /// Sits between two nullable booleans but is itself NOT NULL, so it is always written as
        /// true or false.
        /// </summary>
        [NotNull]
        [Column("PassedFormEnableUserAlerting")]
        public Boolean PassedFormEnableUserAlerting
        {
            get { return this.PassedFormEnableUserAlerting_private; }
            set { this.SetProperty(this.PassedFormEnableUserAlerting_private, value, val => this.PassedFormEnableUserAlerting_private = val, PassedFormEnableUserAlerting_PropertyName); }
        }
        private Boolean PassedFormEnableUserAlerting_private; public static string PassedFormEnableUserAlerting_PropertyName = "PassedFormEnableUserAlerting";

        [Column("PassedFormDeriveEscalationGroup")]
        public Nullable<Boolean> PassedFormDeriveEscalationGroup
        {
            get { return this.PassedFormDeriveEscalationGroup_private; }
            set { this.SetProperty(this.PassedFormDeriveEscalationGroup_private, value, val => this.PassedFormDeriveEscalationGroup_private = val, PassedFormDeriveEscalationGroup_PropertyName); }
        }
        private Nullable<Boolean> PassedFormDeriveEscalationGroup_private; public static string PassedFormDeriveEscalationGroup_PropertyName = "PassedFormDeriveEscalationGroup";

        [Column("PassedFormDefineEscalationGroup")]
        public Nullable<Boolean> PassedFormDefineEscalationGroup
        {
            get { return this.PassedFormDefineEscalationGroup_private; }
            set { this.SetProperty(this.PassedFormDefineEscalationGroup_private, value, val => this.PassedFormDefineEscalationGroup_private = val, PassedFormDefineEscalationGroup_PropertyName); }
        }
        private Nullable<Boolean> PassedFormDefineEscalationGroup_private; public static string PassedFormDefineEscalationGroup_PropertyName = "PassedFormDefineEscalationGroup";

        /// <summary>
        /// Optional integer id; no value gives NULL, and nothing in this class checks it against
        /// the two Define/Derive flags around it.
        /// </summary>
        [Column("PassedFormEscalationGroupId")]
        public Nullable<Int32> PassedFormEscalationGroupId
        {
            get { return this.PassedFormEscalationGroupId_private; }
            set { this.SetProperty(this.PassedFormEscalationGroupId_private, value, val => this.PassedFormEscalationGroupId_private = val, PassedFormEscalationGroupId_PropertyName); }
        }
        private Nullable<Int32> PassedFormEscalationGroupId_private; public static string PassedFormEscalationGroupId_PropertyName = "PassedFormEscalationGroupId";

        [Column("PassedFormEmailTemplateId")]
        public Nullable<Int32> PassedFormEmailTemplateId
        {
            get { return this.PassedFormEmailTemplateId_private; }
            set { this.SetProperty(this.PassedFormEmailTemplateId_private, value, val => this.PassedFormEmailTemplateId_private = val, PassedFormEmailTemplateId_PropertyName); }
        }
        private Nullable<Int32> PassedFormEmailTemplateId_private; public static string PassedFormEmailTemplateId_PropertyName = "PassedFormEmailTemplateId";

        /// <summary>
        /// NOT NULL, unlike the Passed-form EnableAlerting above it, so its slot in ToString is
        /// never empty.
        /// </summary>
        [NotNull]
        [Column("PassedFormContactEnableAlerting")]
        public Boolean PassedFormContactEnableAlerting
        {
            get { return this.PassedFormContactEnableAlerting_private; }
            set { this.SetProperty(this.PassedFormContactEnableAlerting_private, value, val => this.PassedFormContactEnableAlerting_private = val, PassedFormContactEnableAlerting_PropertyName); }
        }
        private Boolean PassedFormContactEnableAlerting_private; public static string PassedFormContactEnableAlerting_PropertyName = "PassedFormContactEnableAlerting";

        [Column("PassedFormContactEmailTemplateId")]
        public Nullable<Int32> PassedFormContactEmailTemplateId
        {
            get { return this.PassedFormContactEmailTemplateId_private; }
            set { this.SetProperty(this.PassedFormContactEmailTemplateId_private, value, val => this.PassedFormContactEmailTemplateId_private = val, PassedFormContactEmailTemplateId_PropertyName); }
        }
        private Nullable<Int32> PassedFormContactEmailTemplateId_private; public static string PassedFormContactEmailTemplateId_PropertyName = "PassedFormContactEmailTemplateId";

        /// <summary>
        /// Mirror of PassedFormEnableAlerting for the failed case; the following seven properties
        /// match the Passed-form ones in type and nullability, one for one.
        /// </summary>
        [Column("FailedFormEnableAlerting")]
        public Nullable<Boolean> FailedFormEnableAlerting
        {
            get { return this.FailedFormEnableAlerting_private; }
            set { this.SetProperty(this.FailedFormEnableAlerting_private, value, val => this.FailedFormEnableAlerting_private = val, FailedFormEnableAlerting_PropertyName); }
        }
        private Nullable<Boolean> FailedFormEnableAlerting_private; public static string FailedFormEnableAlerting_PropertyName = "FailedFormEnableAlerting";

        [NotNull]
        [Column("FailedFormEnableUserAlerting")]
        public Boolean FailedFormEnableUserAlerting
        {
            get { return this.FailedFormEnableUserAlerting_private; }
            set { this.SetProperty(this.FailedFormEnableUserAlerting_private, value, val => this.FailedFormEnableUserAlerting_private = val, FailedFormEnableUserAlerting_PropertyName); }
        }
        private Boolean FailedFormEnableUserAlerting_private; public static string FailedFormEnableUserAlerting_PropertyName = "FailedFormEnableUserAlerting";

        [Column("FailedFormDeriveEscalationGroup")]
        public Nullable<Boolean> FailedFormDeriveEscalationGroup
        {
            get { return this.FailedFormDeriveEscalationGroup_private; }
            set { this.SetProperty(this.FailedFormDeriveEscalationGroup_private, value, val => this.FailedFormDeriveEscalationGroup_private = val, FailedFormDeriveEscalationGroup_PropertyName); }
        }
        private Nullable<Boolean> FailedFormDeriveEscalationGroup_private; public static string FailedFormDeriveEscalationGroup_PropertyName = "FailedFormDeriveEscalationGroup";

        [Column("FailedFormDefineEscalationGroup")]
        public Nullable<Boolean> FailedFormDefineEscalationGroup
        {
            get { return this.FailedFormDefineEscalationGroup_private; }
            set { this.SetProperty(this.FailedFormDefineEscalationGroup_private, value, val => this.FailedFormDefineEscalationGroup_private = val, FailedFormDefineEscalationGroup_PropertyName); }
        }
        private Nullable<Boolean> FailedFormDefineEscalationGroup_private; public static string FailedFormDefineEscalationGroup_PropertyName = "FailedFormDefineEscalationGroup";

        [Column("FailedFormEscalationGroupId")]
        public Nullable<Int32> FailedFormEscalationGroupId
        {
            get { return this.FailedFormEscalationGroupId_private; }
            set { this.SetProperty(this.FailedFormEscalationGroupId_private, value, val => this.FailedFormEscalationGroupId_private = val, FailedFormEscalationGroupId_PropertyName); }
        }
        private Nullable<Int32> FailedFormEscalationGroupId_private; public static string FailedFormEscalationGroupId_PropertyName = "FailedFormEscalationGroupId";

        [Column("FailedFormEmailTemplateId")]
        public Nullable<Int32> FailedFormEmailTemplateId
        {
            get { return this.FailedFormEmailTemplateId_private; }
            set { this.SetProperty(this.FailedFormEmailTemplateId_private, value, val => this.FailedFormEmailTemplateId_private = val, FailedFormEmailTemplateId_PropertyName); }
        }
        private Nullable<Int32> FailedFormEmailTemplateId_private; public static string FailedFormEmailTemplateId_PropertyName = "FailedFormEmailTemplateId";

        /// <summary>
        /// NOT NULL mirror of PassedFormContactEnableAlerting.
        /// </summary>
        [NotNull]
        [Column("FailedFormContactEnableAlerting")]
        public Boolean FailedFormContactEnableAlerting
        {
            get { return this.FailedFormContactEnableAlerting_private; }
            set { this.SetProperty(this.FailedFormContactEnableAlerting_private, value, val => this.FailedFormContactEnableAlerting_private = val, FailedFormContactEnableAlerting_PropertyName); }
        }
        private Boolean FailedFormContactEnableAlerting_private; public static string FailedFormContactEnableAlerting_PropertyName = "FailedFormContactEnableAlerting";

        [Column("FailedFormContactEmailTemplateId")]
        public Nullable<Int32> FailedFormContactEmailTemplateId
        {
            get { return this.FailedFormContactEmailTemplateId_private; }
            set { this.SetProperty(this.FailedFormContactEmailTemplateId_private, value, val => this.FailedFormContactEmailTemplateId_private = val, FailedFormContactEmailTemplateId_PropertyName); }
        }
        private Nullable<Int32> FailedFormContactEmailTemplateId_private; public static string FailedFormContactEmailTemplateId_PropertyName = "FailedFormContactEmailTemplateId";

        /// <summary>
        /// Writes 33 values in declaration order, each followed by a pipe, so the result ends in a
        /// pipe and has 33 of them. Empty optional values leave adjacent pipes, e.g. no Notes gives
        /// "…|Description||True|…". A pipe inside Name, Description or Notes adds an extra
        /// separator, and then a split on pipes no longer lines up with the fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Reading Id here goes through its getter, so calling ToString on an object with no
            // key assigns a new Guid.
            sb.Append(Id.ToString());
            sb.Append("|");
            sb.Append(SiteId.ToString());
            sb.Append("|");
            sb.Append(Name.ToString());
            sb.Append("|");
            sb.Append(Description.ToString());
            sb.Append("|");
            if (Notes != null)
                sb.Append(Notes.ToString());
            sb.Append("|");
            // bool.ToString gives "True" or "False" regardless of culture.
            sb.Append(FlexibleTour.ToString());
            sb.Append("|");
            if (ExpectedDuration.HasValue)
                sb.Append(ExpectedDuration.ToString());
            sb.Append("|");
            sb.Append(Inactive.ToString());
            sb.Append("|");
            sb.Append(Scheduling.ToString());
            sb.Append("|");
            // Each read re-parses the raw text, which throws if the stored string cannot be
            // parsed.
            if (PreTime.HasValue)
                sb.Append(PreTime_ConvertToString(PreTime));
            sb.Append("|");
            if (DueTime.HasValue)
                sb.Append(DueTime_ConvertToString(DueTime));
            sb.Append("|");
            if (PostTime.HasValue)
                sb.Append(PostTime_ConvertToString(PostTime));
            sb.Append("|");
            if (FormId.HasValue)
                sb.Append(FormId.ToString());
            sb.Append("|");
            // Guid.ToString gives the hyphenated 36-character lowercase form, not the byte order
            // held in CurrentPublishedId_raw.
            if (CurrentPublishedId.HasValue)
                sb.Append(CurrentPublishedId.ToString());
            sb.Append("|");
            sb.Append(IsTouchAndGoTour.ToString());
            sb.Append("|");
            sb.Append(RandomiseTour.ToString());
            sb.Append("|");
            sb.Append(IsScorableForm.ToString());
            sb.Append("|");
            // A nullable boolean with a value prints True or False, so an empty slot here means no
            // value and is distinct from False.
            if (PassedFormEnableAlerting.HasValue)
                sb.Append(PassedFormEnableAlerting.ToString());
            sb.Append("|");
            sb.Append(PassedFormEnableUserAlerting.ToString());
            sb.Append("|");
            if (PassedFormDeriveEscalationGroup.HasValue)
                sb.Append(PassedFormDeriveEscalationGroup.ToString());
            sb.Append("|");
            if (PassedFormDefineEscalationGroup.HasValue)
                sb.Append(PassedFormDefineEscalationGroup.ToString());
            sb.Append("|");
            if (PassedFormEscalationGroupId.HasValue)
                sb.Append(PassedFormEscalationGroupId.ToString());
            sb.Append("|");
            if (PassedFormEmailTemplateId.HasValue)
                sb.Append(PassedFormEmailTemplateId.ToString());
            sb.Append("|");
            sb.Append(PassedFormContactEnableAlerting.ToString());
            sb.Append("|");
            if (PassedFormContactEmailTemplateId.HasValue)
                sb.Append(PassedFormContactEmailTemplateId.ToString());
            sb.Append("|");
            if (FailedFormEnableAlerting.HasValue)
                sb.Append(FailedFormEnableAlerting.ToString());
            sb.Append("|");
            sb.Append(FailedFormEnableUserAlerting.ToString());
            sb.Append("|");
            if (FailedFormDeriveEscalationGroup.HasValue)
                sb.Append(FailedFormDeriveEscalationGroup.ToString());
            sb.Append("|");
            if (FailedFormDefineEscalationGroup.HasValue)
                sb.Append(FailedFormDefineEscalationGroup.ToString());
            sb.Append("|");
            if (FailedFormEscalationGroupId.HasValue)
                sb.Append(FailedFormEscalationGroupId.ToString());
            sb.Append("|");
            if (FailedFormEmailTemplateId.HasValue)
                sb.Append(FailedFormEmailTemplateId.ToString());
            sb.Append("|");
            sb.Append(FailedFormContactEnableAlerting.ToString());
            sb.Append("|");
            if (FailedFormContactEmailTemplateId.HasValue)
                sb.Append(FailedFormContactEmailTemplateId.ToString());
            sb.Append("|");
            // No escaping is applied, so the string cannot always be split back into fields; it
            // only reports the current values.
            return sb.ToString();
        }
    }
}
