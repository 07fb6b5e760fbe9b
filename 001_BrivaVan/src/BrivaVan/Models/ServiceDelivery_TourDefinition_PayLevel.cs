/*
 * Maps rows of ServiceDelivery_TourDefinition_PayLevel: an auto-incremented integer key, a Guid
 * TourDefinitionId stored as a byte blob, a required PayLevelId and an optional LastUpdated
 * integer. sqlite-net reads and writes only TourDefinitionId_raw. The Guid property is ignored by
 * the mapper and converts to and from that blob on each access. All setters go through
 * BaseModel.SetProperty, and ToString joins the values with pipes.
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
    [global::SQLite.Table("ServiceDelivery_TourDefinition_PayLevel")]
    public class ServiceDelivery_TourDefinition_PayLevel : BaseModel
    {
        #region Constructors

        public ServiceDelivery_TourDefinition_PayLevel() 
            : base()
        {
            NotifyIfPropertiesChange = false;
        }
		#endregion


		#region Properties

        private int Id_private;

        public static string Id_PropertyName = "Id";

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

        
        /// <summary>
        /// Persisted form of TourDefinitionId, holding the 16 bytes from Guid.ToByteArray.
        /// Assigning this property directly skips SetProperty.
        /// </summary>
        [global::SQLite.NotNull]
        [global::SQLite.Column("TourDefinitionId")]
        public byte[] TourDefinitionId_raw { get; set; } 

        public static string TourDefinitionId_PropertyName = "TourDefinitionId";

        /// <summary>
        /// Each read builds a new Guid from the blob, and new Guid(byte[]) throws if the array is
        /// not 16 bytes long. When the blob is null, the getter creates a random Guid, passes it
        /// through the setter to SetProperty, and returns it, so reading an unsaved instance
        /// produces an id.
        /// </summary>
        [global::SQLite.Ignore]
        public Guid TourDefinitionId 
        { 
            get
            {
                if (TourDefinitionId_raw == null)
                    return TourDefinitionId = System.Guid.NewGuid();

                return new Guid(TourDefinitionId_raw);
            }
            set
            {
                SetProperty(TourDefinitionId_raw, TourDefinitionId_ConvertToBytes(value), (val) => TourDefinitionId_raw = val, TourDefinitionId_PropertyName);
            }
        }

        /// <summary>
        /// Guid.ToByteArray writes the first three groups little-endian, which is the layout new
        /// Guid(byte[]) expects, so the round trip gives back the same Guid.
        /// </summary>
        public static byte[] TourDefinitionId_ConvertToBytes(Guid guid)
        {
            return guid.ToByteArray();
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
        /// TourDefinitionId is read through its getter, so calling ToString on an instance with a
        /// null blob generates a Guid and hands it to the setter as a side effect. The Guid prints
        /// in the default hyphenated form.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(Id.ToString());

            builder.Append("|");

            builder.Append(TourDefinitionId.ToString());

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
