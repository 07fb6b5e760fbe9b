/*
 * Describes a portal user and flattens selected fields into a single cookie string.
 */
namespace BrivaVan.Models.Config
{
    public class EmployeePortalUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public bool LocationFound { get; set; }
        public int StandardLocationId { get; set; }
        public bool PortalEventsStandardLocationFirst { get; set; }
        public bool IsTerminated { get; set; }
        public int BranchId { get; set; }
        /// <summary>
        /// Pipe-joined in a fixed order that leaves out the coordinates and LocationFound. For
        /// example, Id 7, Name A, EmailAddress e, location 3, true, false and branch 2 give
        /// 7|A|e|3|True|False|2.
        /// </summary>
        public string GetCookieData => $"{Id}|{Name}|{EmailAddress}|{StandardLocationId}|{PortalEventsStandardLocationFirst}|{IsTerminated}|{BranchId}";
    }
}
