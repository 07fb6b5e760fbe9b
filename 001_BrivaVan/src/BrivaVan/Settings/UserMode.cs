/*
 * Normal aliases Single, so both are 0, the default.
 */
namespace BrivaVan.Settings
{
    public enum UserMode
    {
        Single = 0,
        Multi = 1,
        Shared = 2,
        Normal = Single
    }
}
