/*
 * Table row for ServiceDelivery_Briefing whose typed properties are views over raw storage
 * columns. The Guid is kept as a byte array, the coordinates as longs scaled by a million, and the
 * timestamp as an invariant-culture string. Each typed setter converts through a static helper and
 * stores the result via SetProperty; each getter converts back. Reading Id or LastUpdated while
 * its raw column is null creates and stores a value, so even a read can change the row.
 */
using System;
using SQLite;
using Xamarin.Forms.Internals;
using System.Text;
using BrivaVan.Models;

namespace BrivaVan.Models
{
    [Table("ServiceDelivery_Briefing")]
    public class ServiceDelivery_Briefing : BaseModel { 
		public ServiceDelivery_Briefing()
		{
			// Notification is off for this table model.
			NotifyIfPropertiesChange = false;
		}

public static string Id_PropertyName = "Id";

/// <summary>
/// The byte-array column is the real primary key; the Guid property below is marked Ignore and only
/// converts to and from it.
/// </summary>
[ColumnAttribute("Id"), PrimaryKeyAttribute, NotNullAttribute]
public byte[] Id_raw
{
    get;
    set;
}

[Ignore]
public System.Guid Id
{
    get
    {
        if (this.Id_raw == null)
        {
            // A new Guid is stored through the setter before it is returned, so later reads give
            // the same value.
            return Id = System.Guid.NewGuid();
        }
        // The Guid constructor needs exactly 16 bytes; a raw value of any other length throws on
        // read.
        return new Guid(Id_raw);
    }
    set
    {
        var ignore = SetProperty(this.Id_raw, ServiceDelivery_Briefing.Id_ConvertToBytes(value), val => this.Id_raw = val, Id_PropertyName);
    }
}

public static byte[] Id_ConvertToBytes(System.Guid guid)
{
    return guid.ToByteArray();
}

private int DutyId_private;

public static string DutyId_PropertyName = "DutyId";

[ColumnAttribute("DutyId"), NotNullAttribute]
public int DutyId
{
    get
    {
        return this.DutyId_private;
    }
    set
    {
        var ignore = SetProperty(this.DutyId_private, value, val => this.DutyId_private = val, DutyId_PropertyName);
    }
}

/// <summary>
/// The scale is 10 to the 6th power, so six decimal places of a coordinate are kept in the long
/// column.
/// </summary>
private static long _GPSLatitude_scale = (long)System.Math.Pow(10, 6);
private static long _GPSLongitude_scale = (long)System.Math.Pow(10, 6);

[ColumnAttribute("GPSLatitude")]
public Nullable<long> GPSLatitude_raw
{
    get;
    set;
}

[Ignore]
public Nullable<decimal> GPSLatitude
{
    get
    {
        if (!this.GPSLatitude_raw.HasValue)
        {
            return default(Nullable<decimal>);
        }
        // Divides the stored long by the scale; for example a raw value of 51507412 reads back as
        // 51.507412.
        return (Nullable<decimal>)(decimal)this.GPSLatitude_raw.Value / (Nullable<decimal>)_GPSLatitude_scale;
    }
    set
    {
        var ignore = SetProperty(this.GPSLatitude_raw, ServiceDelivery_Briefing.GPSLatitude_ConvertToInt(value), val => this.GPSLatitude_raw = val, GPSLatitude_PropertyName);
    }
}

public static Nullable<long> GPSLatitude_ConvertToInt(Nullable<decimal> arg_GPSLatitude)
{
    // Multiplies by a million, converts to double and floors. For example, 51.50741239 is stored
    // as 51507412, and -0.1278009 gives -127800.9, which floors to -127801. Digits past the sixth
    // place are lost, and negative values move further from zero.
    return !arg_GPSLatitude.HasValue ? default(Nullable<long>) : (Nullable<long>)(long)System.Math.Floor((double)(Nullable<decimal>)(arg_GPSLatitude.Value * (Nullable<decimal>)_GPSLatitude_scale));
}

public static string GPSLatitude_PropertyName = "GPSLatitude";

[ColumnAttribute("GPSLongitude")]
public Nullable<long> GPSLongitude_raw
{
    get;
    set;
}

[Ignore]
public Nullable<decimal> GPSLongitude
{
    get
    {
        if (!this.GPSLongitude_raw.HasValue)
        {
            return default(Nullable<decimal>);
        }
        // Same conversion as latitude: the stored long divided by a million.
        return (Nullable<decimal>)(decimal)this.GPSLongitude_raw.Value / (Nullable<decimal>)_GPSLongitude_scale;
    }
    set
    {
        var ignore = SetProperty(this.GPSLongitude_raw, ServiceDelivery_Briefing.GPSLongitude_ConvertToInt(value), val => this.GPSLongitude_raw = val, GPSLongitude_PropertyName);
    }
}

public static Nullable<long> GPSLongitude_ConvertToInt(Nullable<decimal> arg_GPSLongitude)
{
    // Same floor toward negative infinity as the latitude helper.
    return !arg_GPSLongitude.HasValue ? default(Nullable<long>) : (Nullable<long>)(long)System.Math.Floor((double)(Nullable<decimal>)(arg_GPSLongitude.Value * (Nullable<decimal>)_GPSLongitude_scale));
}

public static string GPSLongitude_PropertyName = "GPSLongitude";
public static string LastUpdated_PropertyName = "LastUpdated";

[ColumnAttribute("LastUpdated"), NotNullAttribute]
public string LastUpdated_raw
{
    get;
    set;
}

[Ignore]
public System.DateTime LastUpdated
{
    get
    {
        if (this.LastUpdated_raw == null)
        {
            // A null column is filled with the current time through the setter; later reads return
            // the parsed value at millisecond precision.
            return LastUpdated = System.DateTime.Now;
        }
        return System.DateTime.Parse(this.LastUpdated_raw, System.Globalization.CultureInfo.InvariantCulture);
    }
    set
    {
        var ignore = SetProperty(this.LastUpdated_raw, ServiceDelivery_Briefing.LastUpdated_ConvertToString(value), val => this.LastUpdated_raw = val, "LastUpdated");
    }
}

public static string LastUpdated_ConvertToString(System.DateTime date)
{
    // Uses the same invariant format as IncidentLog, so the getter's Parse round-trips it.
    return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
}

        /// <summary>
        /// Reading Id and LastUpdated here can create and store them if their columns are null; a
        /// null coordinate leaves an empty field between pipes.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(this.Id.ToString());
			sb.Append("|");
            sb.Append(this.DutyId.ToString());
			sb.Append("|");
            if (this.GPSLatitude.HasValue)
            {
                sb.Append(this.GPSLatitude.ToString());
            }
			sb.Append("|");
            if (this.GPSLongitude.HasValue)
            {
                sb.Append(this.GPSLongitude.ToString());
            }
			sb.Append("|");
            sb.Append(LastUpdated_ConvertToString(this.LastUpdated));
			sb.Append("|");

            return sb.ToString();
        }
    }
}
