/*
 * Three settable strings: UserAuthToken, plus the lowercase-named pin and rfid.
 */
namespace BrivaVan.Models.WebService
{
    public class EmployeeRfidModel
    {
        public string UserAuthToken { get; set; }
        public string pin { get; set; }
        public string rfid { get; set; }
    }
}
