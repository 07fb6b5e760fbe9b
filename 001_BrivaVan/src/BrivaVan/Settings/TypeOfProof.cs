/*
 * Proof photo kinds start at 1, so 0 is unnamed.
 */
namespace BrivaVan.Settings
{
    public enum TypeOfProof
    {
        EmployeePhoto = 1,
        IdCardPhoto = 2
    }
}
