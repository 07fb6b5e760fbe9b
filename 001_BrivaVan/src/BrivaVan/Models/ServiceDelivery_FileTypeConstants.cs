using System.Text;
using System.Runtime.CompilerServices;
using SQLite;

namespace BrivaVan.Models
{
	/// <summary>
	/// Lookup table holding the names of file types, one row per Id.
	/// </summary>
	[Table("ServiceDelivery_FileTypeConstants")]
	public class ServiceDelivery_FileTypeConstants : BaseModel
	{
		#region Fields
		int Id_private;
		string Name_private;

		#endregion

		#region Constructors

		// normal constructor
		public ServiceDelivery_FileTypeConstants ( )
		{
			// No change notices while the object is being filled.
			NotifyIfPropertiesChange = false;
        }

		#endregion

		#region Properties

		// define property name variables
		public static string Id_PropertyName = "Id";
		public static string Name_PropertyName = "Name";


		// define a property
		[PrimaryKey, NotNull, AutoIncrement, Column("Id")]
		public int Id
		{
			// we just use the private variable, Id, to store the value
			get { return Id_private; }

				// we map the incoming value into the private variable Id
			set { SetProperty (Id_private, value,
				val =>
				{
					Id_private = val;
				}, Id_PropertyName); }
		}

		// define a property
		[NotNull, Column("Name")]
		public string Name
		{
			// we just use the private variable, Name, to store the value
			get { return Name_private; }

				// we map the incoming value into the private variable Name
			set { SetProperty (Name_private, value,
				val =>
				{
					Name_private = val;
				}, Name_PropertyName); }
		}

		#endregion
		#region Extensions


		/// <summary>
		/// Gives "Id|Name|", e.g. "4|Photo|"; a null Name throws here.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(this.Id.ToString());
			sb.Append("|");

			sb.Append(this.Name.ToString());
			sb.Append("|");

			return sb.ToString();
		}

		#endregion
	}
}
