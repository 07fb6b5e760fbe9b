/*
 * Staff aliases EmployeeApp, so both names are the value 0.
 */
namespace BrivaVan.Settings
{
    public enum AppName
    {
        EmployeeApp = 0,
        ManagerApp = 1,
        Staff = EmployeeApp
    }
}
