// Stand-in for Plugin.Permissions (the default implementation).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    /// <summary>
    /// A system without permission prompts: every permission is granted unless
    /// <see cref="SetStatus"/> says otherwise. Answers come back completed.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        private readonly Dictionary<Permission, PermissionStatus> _statuses = new Dictionary<Permission, PermissionStatus>();

        public void SetStatus(Permission permission, PermissionStatus status)
        {
            lock (_statuses)
            {
                _statuses[permission] = status;
            }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(StatusOf(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            // Unlike Plugin.Permissions, which asks the user through the device's own prompt, this
            // stub shows no prompt and answers at once with the stored statuses.
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));
        }

        private PermissionStatus StatusOf(Permission permission)
        {
            lock (_statuses)
            {
                return _statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
            }
        }
    }
}
