/*
 * Four item kinds with values 0 to 3; RosterShift is the default.
 */
namespace BrivaVan.Models.SearchForWork
{
    public enum SummaryType
    {
        RosterShift = 0,
        Event = 1,
        DateHeader = 2,
        LastItem = 3
    }
}
