// Stands in for the company's web API: the records it keeps, read from and written to the JSON
// files of the data folder (seeded from seed/ on first start).
using System.Text.Json.Nodes;

namespace BackEnd
{
    /// <summary>The company the devices register with (company.json).</summary>
    public class Company
    {
        /// <summary>The company code typed at registration; the app sends it as DatabaseId/ClockInId.</summary>
        public string Code { get; set; }
        /// <summary>The company's database (instance) id, sent as the config's InstanceId and in manager tokens.</summary>
        public int InstanceId { get; set; }
        public string OAuthClientId { get; set; }
        public string OAuthClientSecret { get; set; }
        public int OAuthTokenSeconds { get; set; }
        public int ManagerTokenHours { get; set; }
        public int SasMinutes { get; set; }
        /// <summary>The app configuration (BrivaVanConfig), user-mode setting and texts of the error codes included.</summary>
        public JsonObject Config { get; set; }
    }

    public class Employee
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Pin { get; set; }
        public string Badge { get; set; }
        public string Email { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string PortalUsername { get; set; }
        public string PortalPassword { get; set; }
        /// <summary>The employee's portal rights, in the shape of the app's PortalSecurityEntity.</summary>
        public JsonObject PortalAccess { get; set; }
        public int SearchRangeMiles { get; set; }
    }

    public class Manager
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class Site
    {
        public int Id { get; set; }
        public string Sin { get; set; }
        public string Name { get; set; }
        public string Customer { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Tel { get; set; }
        public string Instructions { get; set; }
        public int GeofenceDistance { get; set; }
        public string ZumeroUser { get; set; }
        public string ZumeroPassword { get; set; }
        public bool EmployeePhotoBookOn { get; set; }
        public bool IdCardPhotoBookOn { get; set; }
        /// <summary>The manager's entries of the site's daily occurrence book; each entry's time is minutes after midnight UTC of the duty's day.</summary>
        public List<JsonObject> OccurrenceBook { get; set; }
    }

    /// <summary>A duty that repeats every day (UTC); its calls are worked out for the day asked.</summary>
    public class Duty
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public int SiteId { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public int CheckCallMinutes { get; set; }
        public int WindowMinutes { get; set; }
        public bool ServiceDeliveryLicence { get; set; }
        public bool AllowCallsOutsideTimeWindow { get; set; }
        public int PayLevelId { get; set; }
    }

    /// <summary>A shift or event offered to search-for-work; DayOffset counts from today.</summary>
    public class WorkItem
    {
        public long Id { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int DayOffset { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
    }

    public class Device
    {
        public string ClockInDeviceId { get; set; }
        public string CompanyCode { get; set; }
        public JsonNode DeviceData { get; set; }
        public DateTime RegisteredUtc { get; set; }
    }

    public class Punch
    {
        public DateTime TimeUtc { get; set; }
        public string ClockInDeviceId { get; set; }
        public int EmployeeId { get; set; }
        public int SiteId { get; set; }
        public int DutyId { get; set; }
        public int? CallId { get; set; }
        public int RequestType { get; set; }
        public bool ByBadge { get; set; }
        public JsonNode Gps { get; set; }
    }

    /// <summary>Anything else the app sent that is kept: proofs of presence, work requests, form submissions.</summary>
    public class Received
    {
        public DateTime TimeUtc { get; set; }
        public string Kind { get; set; }
        public int EmployeeId { get; set; }
        public string Key { get; set; }
        public JsonNode Data { get; set; }
    }
}
