/*
 * Maps one row of the ZumeroSites table, keyed by a caller-supplied integer SiteId rather than an
 * auto-incremented one. The remaining columns are site text fields, an optional StateID, two
 * booleans and CustomerName; of these, SiteCode, SiteName, CustomerName and the two booleans are
 * marked NotNull. Each property keeps a private backing field and writes through
 * BaseModel.SetProperty with its static name string, after the constructor has switched off
 * NotifyIfPropertiesChange. ToString lists every column in declaration order between pipes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SQLite;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Models
{
    [global::SQLite.Table("ZumeroSites")]
    public class ZumeroSites : BaseModel
    {
        #region Constructors

        /// <summary>
        /// Runs before any property assignment, so sqlite-net's column loading and object
        /// initializers all happen with NotifyIfPropertiesChange already false; what that flag
        /// changes lives in BaseModel.
        /// </summary>
        public ZumeroSites() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

        private int SiteId_private;

        /// <summary>
        /// The *_PropertyName strings in this class are the names passed to SetProperty. Each one
        /// equals both its property name and its Column attribute.
        /// </summary>
        public static string SiteId_PropertyName = "SiteId";

		/// <summary>
		/// A primary key without AutoIncrement, so the database does not generate SiteId. A second
		/// row with the same SiteId, including the default 0, violates the primary key.
		/// </summary>
		[global::SQLite.PrimaryKey]
        [global::SQLite.NotNull]
        [global::SQLite.Column("SiteId")]
        public int SiteId 
        { 
            get
            {
                return SiteId_private;
            }
            set
            {
                SetProperty(SiteId_private, value, (val) => SiteId_private = val, SiteId_PropertyName);
            }
        }

        
        private string LocationIdentificationNumber_private;

        public static string LocationIdentificationNumber_PropertyName = "LocationIdentificationNumber";

        /// <summary>
        /// Optional text. A null value is stored as SQL NULL and printed by ToString as an empty
        /// slot.
        /// </summary>
        [global::SQLite.Column("LocationIdentificationNumber")]
        public string LocationIdentificationNumber 
        { 
            get
            {
                return LocationIdentificationNumber_private;
            }
            set
            {
                SetProperty(LocationIdentificationNumber_private, value, (val) => LocationIdentificationNumber_private = val, LocationIdentificationNumber_PropertyName);
            }
        }

        
        private string SiteCode_private;

        public static string SiteCode_PropertyName = "SiteCode";

        /// <summary>
        /// NotNull in the table schema, yet the setter accepts null like any other value. ToString
        /// appends SiteCode without a null check, so it throws NullReferenceException while
        /// SiteCode is null.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("SiteCode")]
        public string SiteCode 
        { 
            get
            {
                return SiteCode_private;
            }
            set
            {
                SetProperty(SiteCode_private, value, (val) => SiteCode_private = val, SiteCode_PropertyName);
            }
        }

        
        private string SiteName_private;

        public static string SiteName_PropertyName = "SiteName";

        /// <summary>
        /// Also NotNull and, like SiteCode, appended by ToString without a null check.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("SiteName")]
        public string SiteName 
        { 
            get
            {
                return SiteName_private;
            }
            set
            {
                SetProperty(SiteName_private, value, (val) => SiteName_private = val, SiteName_PropertyName);
            }
        }

        
        /// <summary>
        /// Address1, Address2, City, ZipCode, Telephone1 and SiteInstructions are all optional text
        /// columns handled the same way as LocationIdentificationNumber, including the empty slot
        /// in ToString when null.
        /// </summary>
        private string Address1_private;

        public static string Address1_PropertyName = "Address1";

        [global::SQLite.Column("Address1")]
        public string Address1 
        { 
            get
            {
                return Address1_private;
            }
            set
            {
                SetProperty(Address1_private, value, (val) => Address1_private = val, Address1_PropertyName);
            }
        }

        
        private string Address2_private;

        public static string Address2_PropertyName = "Address2";

        [global::SQLite.Column("Address2")]
        public string Address2 
        { 
            get
            {
                return Address2_private;
            }
            set
            {
                SetProperty(Address2_private, value, (val) => Address2_private = val, Address2_PropertyName);
            }
        }

        
        private string City_private;

        public static string City_PropertyName = "City";

        [global::SQLite.Column("City")]
        public string City 
        { 
            get
            {
                return City_private;
            }
            set
            {
                SetProperty(City_private, value, (val) => City_private = val, City_PropertyName);
            }
        }

        
        private int? StateID_private;

        public static string StateID_PropertyName = "StateID";

        /// <summary>
        /// A nullable integer, so a site can have no StateID; ToString then leaves its slot empty.
        /// </summary>
        [global::SQLite.Column("StateID")]
        public int? StateID 
        { 
            get
            {
                return StateID_private;
            }
            set
            {
                SetProperty(StateID_private, value, (val) => StateID_private = val, StateID_PropertyName);
            }
        }

        
        private string ZipCode_private;

        public static string ZipCode_PropertyName = "ZipCode";

        [global::SQLite.Column("ZipCode")]
        public string ZipCode 
        { 
            get
            {
                return ZipCode_private;
            }
            set
            {
                SetProperty(ZipCode_private, value, (val) => ZipCode_private = val, ZipCode_PropertyName);
            }
        }

        
        private string Telephone1_private;

        public static string Telephone1_PropertyName = "Telephone1";

        [global::SQLite.Column("Telephone1")]
        public string Telephone1 
        { 
            get
            {
                return Telephone1_private;
            }
            set
            {
                SetProperty(Telephone1_private, value, (val) => Telephone1_private = val, Telephone1_PropertyName);
            }
        }

        
        private string SiteInstructions_private;

        public static string SiteInstructions_PropertyName = "SiteInstructions";

        [global::SQLite.Column("SiteInstructions")]
        public string SiteInstructions 
        { 
            get
            {
                return SiteInstructions_private;
            }
            set
            {
                SetProperty(SiteInstructions_private, value, (val) => SiteInstructions_private = val, SiteInstructions_PropertyName);
            }
        }

        
        private bool EmployeePhotoBookOn_private;

        public static string EmployeePhotoBookOn_PropertyName = "EmployeePhotoBookOn";

        /// <summary>
        /// Required boolean column. sqlite-net stores bool as an integer 0 or 1, and a new instance
        /// starts at false.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("EmployeePhotoBookOn")]
        public bool EmployeePhotoBookOn 
        { 
            get
            {
                return EmployeePhotoBookOn_private;
            }
            set
            {
                SetProperty(EmployeePhotoBookOn_private, value, (val) => EmployeePhotoBookOn_private = val, EmployeePhotoBookOn_PropertyName);
            }
        }

        
        private bool IdCardPhotoBookOn_private;

        public static string IdCardPhotoBookOn_PropertyName = "IdCardPhotoBookOn";

        /// <summary>
        /// A second required boolean, with the same storage and default as EmployeePhotoBookOn.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("IdCardPhotoBookOn")]
        public bool IdCardPhotoBookOn 
        { 
            get
            {
                return IdCardPhotoBookOn_private;
            }
            set
            {
                SetProperty(IdCardPhotoBookOn_private, value, (val) => IdCardPhotoBookOn_private = val, IdCardPhotoBookOn_PropertyName);
            }
        }

        
        private string CustomerName_private;

        public static string CustomerName_PropertyName = "CustomerName";

        /// <summary>
        /// The last mapped column and NotNull. A new instance holds null here until it is assigned.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("CustomerName")]
        public string CustomerName 
        { 
            get
            {
                return CustomerName_private;
            }
            set
            {
                SetProperty(CustomerName_private, value, (val) => CustomerName_private = val, CustomerName_PropertyName);
            }
        }

        
		#endregion

        #region Methods

        /// <summary>
        /// Emits fourteen fields, each followed by a pipe, in declaration order; null text fields
        /// and a null StateID leave empty slots. Example: SiteId 4, SiteCode "A1", SiteName
        /// "North", CustomerName "C", both flags false and all optional fields null give
        /// "4||A1|North||||||||False|False|C|".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(SiteId.ToString());

            builder.Append("|");

            if (LocationIdentificationNumber  != null)
                builder.Append(LocationIdentificationNumber .ToString());

            builder.Append("|");

            builder.Append(SiteCode.ToString());

            builder.Append("|");

            builder.Append(SiteName.ToString());

            builder.Append("|");

            if (Address1  != null)
                builder.Append(Address1 .ToString());

            builder.Append("|");

            if (Address2  != null)
                builder.Append(Address2 .ToString());

            builder.Append("|");

            if (City  != null)
                builder.Append(City .ToString());

            builder.Append("|");

            if (StateID  != null)
                builder.Append(StateID .ToString());

            builder.Append("|");

            if (ZipCode  != null)
                builder.Append(ZipCode .ToString());

            builder.Append("|");

            if (Telephone1  != null)
                builder.Append(Telephone1 .ToString());

            builder.Append("|");

            if (SiteInstructions  != null)
                builder.Append(SiteInstructions .ToString());

            builder.Append("|");

            // bool.ToString yields "True" or "False" regardless of culture.
            builder.Append(EmployeePhotoBookOn.ToString());

            builder.Append("|");

            builder.Append(IdCardPhotoBookOn.ToString());

            builder.Append("|");

            // Throws NullReferenceException when CustomerName is null, as on a new instance that
            // has not had it set.
            builder.Append(CustomerName.ToString());

            builder.Append("|");


            return builder.ToString();
        }

        #endregion
    }
}
