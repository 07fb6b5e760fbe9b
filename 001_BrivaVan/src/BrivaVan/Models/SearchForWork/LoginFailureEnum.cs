/*
 * default(LoginFailureEnum) is InvalidCredentials, value 0, not None, which is 2.
 */
namespace BrivaVan.Models.SearchForWork
{
    public enum LoginFailureEnum
    {
        InvalidCredentials = 0,
        LockedAccount = 1,
        None = 2,
        InvalidParams = 3,
        NoPortalAccess = 4,
        Unknown = 5
    }
}
