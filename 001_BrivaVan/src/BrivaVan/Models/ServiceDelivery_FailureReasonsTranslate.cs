using System.Text;
using System.Runtime.CompilerServices;
using SQLite;

namespace BrivaVan.Models
{
	/// <summary>
	/// Wording of one failure reason in one language, keyed by FailureReasonId and CultureId.
	/// </summary>
	[Table("ServiceDelivery_FailureReasonsTranslate")]
	public class ServiceDelivery_FailureReasonsTranslate : BaseModel
	{
		#region Fields
		int Id_private;
		int FailureReasonId_private;
		int CultureId_private;
		string Reason_private;

		#endregion

		#region Constructors

		// normal constructor
		public ServiceDelivery_FailureReasonsTranslate ( )
		{
			// Same as the other records: no change notices while the object is being filled.
			NotifyIfPropertiesChange = false;
        }

		#endregion

		#region Properties

		// define property name variables
		public static string Id_PropertyName = "Id";
		/// <summary>
		/// Passed to SetProperty as the name of the changed property, so these must match the
		/// property names.
		/// </summary>
		public static string FailureReasonId_PropertyName = "FailureReasonId";
		public static string CultureId_PropertyName = "CultureId";
		public static string Reason_PropertyName = "Reason";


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
		[NotNull, Column("FailureReasonId")]
		public int FailureReasonId
		{
			// we just use the private variable, FailureReasonId, to store the value
			get { return FailureReasonId_private; }

				// we map the incoming value into the private variable FailureReasonId
			set { SetProperty (FailureReasonId_private, value,
				val =>
				{
					FailureReasonId_private = val;
				}, FailureReasonId_PropertyName); }
		}

		// define a property
		[NotNull, Column("CultureId")]
		public int CultureId
		{
			// we just use the private variable, CultureId, to store the value
			get { return CultureId_private; }

				// we map the incoming value into the private variable CultureId
			set { SetProperty (CultureId_private, value,
				val =>
				{
					CultureId_private = val;
				}, CultureId_PropertyName); }
		}

		// define a property
		[NotNull, Column("Reason")]
		public string Reason
		{
			// we just use the private variable, Reason, to store the value
			get { return Reason_private; }

				// we map the incoming value into the private variable Reason
			set { SetProperty (Reason_private, value,
				val =>
				{
					Reason_private = val;
				}, Reason_PropertyName); }
		}

		#endregion
		#region Extensions


		/// <summary>
		/// Pipe-separated line with a trailing pipe, e.g. "12|3|2|Kein Zugang|".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(this.Id.ToString());
			sb.Append("|");

			sb.Append(this.FailureReasonId.ToString());
			sb.Append("|");

			sb.Append(this.CultureId.ToString());
			sb.Append("|");

			// Throws if Reason is null, since the value is dereferenced before appending.
			sb.Append(this.Reason.ToString());
			sb.Append("|");

			return sb.ToString();
		}

		#endregion
	}
}
