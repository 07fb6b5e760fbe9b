/*
 * Maps rows of UPGRADE_HISTORY: an auto-incremented ID, three required integers Major, Minor and
 * Revision, and a Timestamp stored as invariant-culture text. The integer properties use private
 * backing fields. Timestamp is ignored by sqlite-net and converts to and from Timestamp_raw on
 * each access, defaulting to the current local time when nothing is stored. All setters pass
 * through BaseModel.SetProperty, and ToString prints the fields between pipes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SQLite;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Models
{
    [global::SQLite.Table("UPGRADE_HISTORY")]
    public class UPGRADE_HISTORY : BaseModel
    {
        #region Constructors

        public UPGRADE_HISTORY() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

        private int ID_private;

        public static string ID_PropertyName = "ID";

		/// <summary>
		/// AUTOINCREMENT primary key, so the database supplies ID when a row is inserted.
		/// </summary>
		[global::SQLite.PrimaryKey]
        [global::SQLite.NotNull]
        [global::SQLite.Column("ID")]
        [global::SQLite.AutoIncrement]
        public int ID 
        { 
            get
            {
                return ID_private;
            }
            set
            {
                SetProperty(ID_private, value, (val) => ID_private = val, ID_PropertyName);
            }
        }

        
        private int Major_private;

        public static string Major_PropertyName = "Major";

        [global::SQLite.NotNull]
        [global::SQLite.Column("Major")]
        public int Major 
        { 
            get
            {
                return Major_private;
            }
            set
            {
                SetProperty(Major_private, value, (val) => Major_private = val, Major_PropertyName);
            }
        }

        
        private int Minor_private;

        public static string Minor_PropertyName = "Minor";

        [global::SQLite.NotNull]
        [global::SQLite.Column("Minor")]
        public int Minor 
        { 
            get
            {
                return Minor_private;
            }
            set
            {
                SetProperty(Minor_private, value, (val) => Minor_private = val, Minor_PropertyName);
            }
        }

        
        private int Revision_private;

        public static string Revision_PropertyName = "Revision";

        [global::SQLite.NotNull]
        [global::SQLite.Column("Revision")]
        public int Revision 
        { 
            get
            {
                return Revision_private;
            }
            set
            {
                SetProperty(Revision_private, value, (val) => Revision_private = val, Revision_PropertyName);
            }
        }

        
        /// <summary>
        /// Text column in yyyy-MM-dd HH:mm:ss.fff form. Assigning it directly bypasses SetProperty
        /// and Timestamp_ConvertToString, so any text written here must still parse with
        /// DateTime.Parse under the invariant culture.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("Timestamp")]
        public string Timestamp_raw { get; set; } 

        public static string Timestamp_PropertyName = "Timestamp";

        [global::SQLite.Ignore]
        public DateTime Timestamp 
        { 
            get
            {
                // A null raw value makes the getter assign DateTime.Now through the setter and
                // return it. Later reads parse the stored text, which keeps only milliseconds, and
                // return DateTimeKind.Unspecified.
                if (Timestamp_raw == null)
                    return Timestamp = System.DateTime.Now;

                // The invariant culture keeps the parse independent of device locale. Malformed
                // text raises FormatException.
                return System.DateTime.Parse(Timestamp_raw, System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                SetProperty(Timestamp_raw, Timestamp_ConvertToString(value), (val) => Timestamp_raw = val, Timestamp_PropertyName);
            }
        }

        /// <summary>
        /// The format is fixed-width with a four-digit year and 24-hour clock, so stored strings
        /// sort lexically in time order.
        /// </summary>
        public static string Timestamp_ConvertToString(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        
        
		#endregion

        #region Methods

        /// <summary>
        /// Example: ID 1, Major 2, Minor 0 and Revision 3 give "1|2|0|3|", followed by the
        /// timestamp text and a final pipe. Reading Timestamp here can store DateTime.Now on a
        /// record that has none.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(ID.ToString());

            builder.Append("|");

            builder.Append(Major.ToString());

            builder.Append("|");

            builder.Append(Minor.ToString());

            builder.Append("|");

            builder.Append(Revision.ToString());

            builder.Append("|");

            builder.Append(Timestamp_ConvertToString(Timestamp).ToString());

            builder.Append("|");


            return builder.ToString();
        }

        #endregion
    }
}
