/*
 * Maps rows of the ServiceDelivery_TourDefinitionLocation SQLite table to an object with three
 * Guid keys, an order, notes and flags. The Guid columns are stored as byte arrays and exposed
 * through Guid wrapper properties marked Ignore, so the mapper reads and writes only the _raw
 * columns. Every other column lives in a private backing field. Every setter passes the old value,
 * the new value, a field-writing lambda and the property-name constant to the base model's
 * SetProperty. ToString joins all columns into one pipe-delimited line.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using SQLite;

namespace BrivaVan.Models
{
	[Table("ServiceDelivery_TourDefinitionLocation")]
	public class ServiceDelivery_TourDefinitionLocation : BaseModel
	{
		public ServiceDelivery_TourDefinitionLocation()
		{
			NotifyIfPropertiesChange = false;
		}

		/// <summary>
		/// The 16-byte form of Id is the actual primary-key column; sqlite-net maps this property,
		/// not the Guid wrapper.
		/// </summary>
		[PrimaryKey, NotNull]
		[Column("Id")]
		public Byte[] Id_raw { get; set; }

		[Ignore]
		public Guid Id
		{
			get
			{
				// Reading Id before it is set stores a new random Guid through the setter, so the
				// first read fixes the key and later reads return the same value; the assignment
				// expression yields temp directly.
				if (Id_raw == null)
				{
					var temp = Guid.NewGuid();
					return Id = temp;
				}
				// Guid(byte[]) throws if the stored array is not exactly 16 bytes long.
				return new Guid(Id_raw);
			}
			set
			{
				this.SetProperty(Id_raw, Id_ConvertToBytes(value), val => Id_raw = val, Id_PropertyName);
			}
		}

		public static Byte[] Id_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		public static String Id_PropertyName = "Id";

		[NotNull]
		[Column("LocationId")]
		public Byte[] LocationId_raw { get; set; }

		[Ignore]
		public Guid LocationId
		{
			get
			{
				// As with Id, a null column gets a fresh random Guid on first read rather than
				// returning Guid.Empty.
				if (LocationId_raw == null)
				{
					var temp = Guid.NewGuid();
					return LocationId = temp;
				}
				return new Guid(LocationId_raw);
			}
			set
			{
				this.SetProperty(LocationId_raw, LocationId_ConvertToBytes(value), val => LocationId_raw = val, LocationId_PropertyName);
			}
		}

		public static Byte[] LocationId_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		public static String LocationId_PropertyName = "LocationId";

		[NotNull]
		[Column("TourDefinitionId")]
		public Byte[] TourDefinitionId_raw { get; set; }

		[Ignore]
		public Guid TourDefinitionId
		{
			get
			{
				if (TourDefinitionId_raw == null)
				{
					var temp = Guid.NewGuid();
					return TourDefinitionId = temp;
				}
				return new Guid(TourDefinitionId_raw);
			}
			set
			{
				this.SetProperty(TourDefinitionId_raw, TourDefinitionId_ConvertToBytes(value), val => TourDefinitionId_raw = val, TourDefinitionId_PropertyName);
			}
		}

		public static Byte[] TourDefinitionId_ConvertToBytes(Guid guid)
		{
			return guid.ToByteArray();
		}

		public static String TourDefinitionId_PropertyName = "TourDefinitionId";

		private Int32 Order_private;
		[NotNull]
		[Column("Order")]
		public Int32 Order
		{
			get
			{
				return Order_private;
			}
			set
			{
				this.SetProperty(Order_private, value, val => Order_private = val, Order_PropertyName);
			}
		}

		public static String Order_PropertyName = "Order";

		private String Notes_private;
		[Column("Notes")]
		public String Notes
		{
			get
			{
				return Notes_private;
			}
			set
			{
				this.SetProperty(Notes_private, value, val => Notes_private = val, Notes_PropertyName);
			}
		}

		public static String Notes_PropertyName = "Notes";

		private Boolean Inactive_private;
		[NotNull]
		[Column("Inactive")]
		public Boolean Inactive
		{
			get
			{
				return Inactive_private;
			}
			set
			{
				this.SetProperty(Inactive_private, value, val => Inactive_private = val, Inactive_PropertyName);
			}
		}

		public static String Inactive_PropertyName = "Inactive";

		private Boolean? ForceNotes_private;
		[Column("ForceNotes")]
		public Boolean? ForceNotes
		{
			get
			{
				return ForceNotes_private;
			}
			set
			{
				this.SetProperty(ForceNotes_private, value, val => ForceNotes_private = val, ForceNotes_PropertyName);
			}
		}

		public static String ForceNotes_PropertyName = "ForceNotes";

		private Boolean DisableFormQuestions_private;
		[NotNull]
		[Column("DisableFormQuestions")]
		public Boolean DisableFormQuestions
		{
			get
			{
				return DisableFormQuestions_private;
			}
			set
			{
				this.SetProperty(DisableFormQuestions_private, value, val => DisableFormQuestions_private = val, DisableFormQuestions_PropertyName);
			}
		}

		public static String DisableFormQuestions_PropertyName = "DisableFormQuestions";

		/// <summary>
		/// Writes the eight columns in declaration order, each followed by a pipe, so the result
		/// ends with one. A null Notes or ForceNotes leaves an empty field, and booleans print as
		/// True or False. Reading Id and the two keys here can assign them, as described for the
		/// getters.
		/// </summary>
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Id.ToString());
			sb.Append("|");
			sb.Append(LocationId.ToString());
			sb.Append("|");
			sb.Append(TourDefinitionId.ToString());
			sb.Append("|");
			sb.Append(Order.ToString());
			sb.Append("|");
			if (Notes != null)
			{
			    sb.Append(Notes.ToString());
			}
			sb.Append("|");
			sb.Append(Inactive.ToString());
			sb.Append("|");
			if (ForceNotes != null)
			{
			    sb.Append(ForceNotes.ToString());
			}
			sb.Append("|");
			sb.Append(DisableFormQuestions.ToString());
			sb.Append("|");
			return sb.ToString();
		}
	}
}
