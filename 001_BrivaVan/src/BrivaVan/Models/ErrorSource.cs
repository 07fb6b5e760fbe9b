/*
 * Error origin codes with explicit values 0 to 10; Notset is 0, the value of any unassigned field
 * of this type.
 */
namespace BrivaVan.Models
{
    public enum ErrorSource
    {
        Notset = 0,
        App = 1,
        Custom = 2,
        Http = 3,
        JsonResponse = 4,
        SystemException = 5,
        Zumero = 6,
        WebClient = 7,
        WebServer = 8,
        AppClient = 9,
        WindowsService = 10
    }
}
