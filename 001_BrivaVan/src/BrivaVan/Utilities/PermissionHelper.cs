using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using BrivaVan.Interfaces;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// Reads permissions from the device's Plugin.Permissions service.
    /// </summary>
    public class PermissionHelper : IPermissionHelper
    {
        /// <summary>
        /// True only when the device reports the permission as granted; nothing is asked.
        /// </summary>
        public async Task<bool> IsPermissionGranted(Permission permission)
        {
            return await CrossPermissions.Current.CheckPermissionStatusAsync(permission) == PermissionStatus.Granted;
        }
    }
}
