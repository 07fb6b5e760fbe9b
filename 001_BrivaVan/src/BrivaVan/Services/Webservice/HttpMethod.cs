/*
 * Own verb enum, distinct from System.Net.Http.HttpMethod; Post is 0, the default.
 */
namespace BrivaVan.Services.Webservice
{
    public enum HttpMethod
    {
        Post = 0,
        Get = 1,
        Put = 2
    }
}
