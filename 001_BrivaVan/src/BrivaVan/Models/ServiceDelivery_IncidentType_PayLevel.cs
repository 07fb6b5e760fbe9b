/*
 * Maps one row of the ServiceDelivery_IncidentType_PayLevel table through sqlite-net attributes:
 * an auto-incremented integer key, two required integer ids and an optional LastUpdated integer.
 * Each property keeps its value in a private backing field and writes it through
 * BaseModel.SetProperty, passing the old value, the new value, a setter lambda and a static name
 * string. ToString joins the four values with pipes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SQLite;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Models
{
    [global::SQLite.Table("ServiceDelivery_IncidentType_PayLevel")]
    public class ServiceDelivery_IncidentType_PayLevel : BaseModel
    {
        #region Constructors

        /// <summary>
        /// Object initializers and sqlite-net's column assignments both run after this constructor,
        /// so every property set on a new instance already sees the inherited
        /// NotifyIfPropertiesChange flag as false; what the flag changes lives in BaseModel.
        /// </summary>
        public ServiceDelivery_IncidentType_PayLevel() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

        private int Id_private;

        /// <summary>
        /// Name string handed to SetProperty with each assignment; it matches both the property and
        /// the mapped column name.
        /// </summary>
        public static string Id_PropertyName = "Id";

		/// <summary>
		/// sqlite-net treats Id as an AUTOINCREMENT primary key, so a new row gets its value from
		/// the database on insert rather than from the caller.
		/// </summary>
		[global::SQLite.PrimaryKey]
        [global::SQLite.NotNull]
        [global::SQLite.Column("Id")]
        [global::SQLite.AutoIncrement]
        public int Id 
        { 
            get
            {
                return Id_private;
            }
            set
            {
                SetProperty(Id_private, value, (val) => Id_private = val, Id_PropertyName);
            }
        }

        
        private int IncidentTypeId_private;

        public static string IncidentTypeId_PropertyName = "IncidentTypeId";

        [global::SQLite.NotNull]
        [global::SQLite.Column("IncidentTypeId")]
        public int IncidentTypeId 
        { 
            get
            {
                return IncidentTypeId_private;
            }
            set
            {
                SetProperty(IncidentTypeId_private, value, (val) => IncidentTypeId_private = val, IncidentTypeId_PropertyName);
            }
        }

        
        private int PayLevelId_private;

        public static string PayLevelId_PropertyName = "PayLevelId";

        [global::SQLite.NotNull]
        [global::SQLite.Column("PayLevelId")]
        public int PayLevelId 
        { 
            get
            {
                return PayLevelId_private;
            }
            set
            {
                SetProperty(PayLevelId_private, value, (val) => PayLevelId_private = val, PayLevelId_PropertyName);
            }
        }

        
        /// <summary>
        /// Nullable and, unlike the other columns, not marked NotNull, so this column may hold SQL
        /// NULL.
        /// </summary>
        private int? LastUpdated_private;

        public static string LastUpdated_PropertyName = "LastUpdated";

        [global::SQLite.Column("LastUpdated")]
        public int? LastUpdated 
        { 
            get
            {
                return LastUpdated_private;
            }
            set
            {
                SetProperty(LastUpdated_private, value, (val) => LastUpdated_private = val, LastUpdated_PropertyName);
            }
        }

        
		#endregion

        #region Methods

        /// <summary>
        /// Writes every field followed by a pipe, so four fields give four pipes, and a null
        /// LastUpdated leaves an empty slot. Example: Id 5, IncidentTypeId 2, PayLevelId 7 and
        /// LastUpdated null give "5|2|7||".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Id.ToString());

            builder.Append("|");

            builder.Append(IncidentTypeId.ToString());

            builder.Append("|");

            builder.Append(PayLevelId.ToString());

            builder.Append("|");

            if (LastUpdated  != null)
                builder.Append(LastUpdated .ToString());

            builder.Append("|");


            return builder.ToString();
        }

        #endregion
    }
}
