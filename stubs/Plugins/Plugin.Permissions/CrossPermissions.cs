// Stand-in for Plugin.Permissions (CrossPermissions.Current).
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    /// <summary>
    /// Holds the permissions service in use; a platform may set its own.
    /// </summary>
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new PermissionsImplementation();
    }
}
