using SQLite;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A location type offered when a location is added or edited: a row of
    /// ServiceDelivery_LocationTypes.
    /// </summary>
    [Table("ServiceDelivery_LocationTypes")]
    public class LocationType : ServiceDelivery_LocationTypes
    {
    }
}
