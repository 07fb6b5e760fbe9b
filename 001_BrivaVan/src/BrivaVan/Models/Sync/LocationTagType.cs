using SQLite;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A tag type offered when a location is added or edited: a row of
    /// ServiceDelivery_Location_TagType.
    /// </summary>
    [Table("ServiceDelivery_Location_TagType")]
    public class LocationTagType : ServiceDelivery_Location_TagType
    {
    }
}
