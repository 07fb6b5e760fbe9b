/*
 * Maps the ServiceDelivery_TourLog_State table: an auto-incremented integer Id, an optional State
 * string and a required StatusConstantId integer. Each property holds a private backing field and
 * writes through BaseModel.SetProperty with its static name string. ToString renders the three
 * values between pipes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using SQLite;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Models
{
    [global::SQLite.Table("ServiceDelivery_TourLog_State")]
    public class ServiceDelivery_TourLog_State : BaseModel
    {
        #region Constructors

        public ServiceDelivery_TourLog_State() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

        private int Id_private;

        public static string Id_PropertyName = "Id";

		/// <summary>
		/// This is an AUTOINCREMENT key, so sqlite-net fills it in from the database when the row
		/// is inserted.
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

        
        private string State_private;

        public static string State_PropertyName = "State";

        /// <summary>
        /// Not marked NotNull, so State may be SQL NULL; ToString then leaves its slot empty.
        /// </summary>
        [global::SQLite.Column("State")]
        public string State 
        { 
            get
            {
                return State_private;
            }
            set
            {
                SetProperty(State_private, value, (val) => State_private = val, State_PropertyName);
            }
        }

        
        private int StatusConstantId_private;

        public static string StatusConstantId_PropertyName = "StatusConstantId";

        [global::SQLite.NotNull]
        [global::SQLite.Column("StatusConstantId")]
        public int StatusConstantId 
        { 
            get
            {
                return StatusConstantId_private;
            }
            set
            {
                SetProperty(StatusConstantId_private, value, (val) => StatusConstantId_private = val, StatusConstantId_PropertyName);
            }
        }

        
		#endregion

        #region Methods

        /// <summary>
        /// Example: Id 3, State null and StatusConstantId 1 give "3||1|".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Id.ToString());

            builder.Append("|");

            if (State  != null)
                builder.Append(State .ToString());

            builder.Append("|");

            builder.Append(StatusConstantId.ToString());

            builder.Append("|");


            return builder.ToString();
        }

        #endregion
    }
}
