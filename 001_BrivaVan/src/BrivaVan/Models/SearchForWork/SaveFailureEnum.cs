/*
 * Explicit non-contiguous codes; casting any other integer yields an unnamed value.
 */
namespace BrivaVan.Models.SearchForWork
{
    public enum SaveFailureEnum
    {
        EmployeeIsRequired = 60,
        DutyAlreadyRequested = 100,
        InvalidParams = 116
    }
}
