using SQLite;

namespace BrivaVan.Models.Sync
{
    /// <summary>
    /// A location of the site as the location lists and searches use it: a row of
    /// ServiceDelivery_Location.
    /// </summary>
    [Table("ServiceDelivery_Location")]
    public class SiteLocation : ServiceDelivery_Location
    {
    }
}
