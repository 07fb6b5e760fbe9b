/*
 * Maps a row of the ServiceDelivery_Location_TagType table, made of an auto-numbered id and an
 * optional tag type name, with every write going through the inherited SetProperty.
 */
namespace BrivaVan.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLite;

    [Table("ServiceDelivery_Location_TagType")]
	public class ServiceDelivery_Location_TagType : BaseModel {

		#region Fields

		private int Id_private;
		
		private string TagType_private;
		#endregion


		public ServiceDelivery_Location_TagType():base()
		{
			NotifyIfPropertiesChange = false;
		}

		#region Properties



		[PrimaryKey]
		[NotNull]
		[AutoIncrement]
		[Column("Id")]		
		public int Id {
			get {return Id_private;}
			set {
				SetProperty(Id_private, value, val => Id_private = val, Id_PropertyName);
			}
		}

		
		
		/// <summary>
		/// Unlike the id, this column has no NotNull, so a row may leave the tag type empty.
		/// </summary>
		[Column("TagType")]		
		public string TagType {
			get {return TagType_private;}
			set {
				SetProperty(TagType_private, value, val => TagType_private = val, TagType_PropertyName);
			}
		}

		#endregion //properties
		
		#region Property name constants

		public static string Id_PropertyName = "Id";
		public static string TagType_PropertyName = "TagType";

		#endregion // property name constants
	
		/// <summary>
		/// Prints the id and the tag type, each followed by a pipe, and leaves the field empty when
		/// there is no tag type. Id 4 with no name gives "4||".
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder aStringBuilder = new System.Text.StringBuilder();
			aStringBuilder.Append(((Id == null) ? "null" : Id.ToString()));

			aStringBuilder.Append("|");
			aStringBuilder.Append(((TagType == null) ? "" : TagType.ToString()));

			aStringBuilder.Append("|");
			return aStringBuilder.ToString();
		}


	}
}
