// Stand-in for Plugin.Permissions (Permission).
namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// What the app asks the user to allow.
    /// </summary>
    public enum Permission
    {
        Camera,
        Location,
        Storage
    }
}
