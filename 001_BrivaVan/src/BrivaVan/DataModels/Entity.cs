namespace BrivaVan.DataModels
{
    /// <summary>
    /// Base of the records the tenant web API returns.
    /// </summary>
    public abstract class Entity
    {
    }
}
