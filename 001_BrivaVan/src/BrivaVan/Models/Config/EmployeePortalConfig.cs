namespace BrivaVan.Models.Config
{
    /// <summary>
    /// The employee's portal configuration: who the employee is, what the portal lets them do and
    /// the portal's settings.
    /// </summary>
    public class EmployeePortalConfig
    {
        public EmployeePortalUser Employee { get; set; }

        public PortalSecurityEntity Access { get; set; }

        public EmployeePortalSettings Settings { get; set; }
    }
}
