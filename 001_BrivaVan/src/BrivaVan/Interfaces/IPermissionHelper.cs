/*
 * Async check of whether a Plugin.Permissions Permission is granted.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace BrivaVan.Interfaces
{
    public interface IPermissionHelper
    {
        Task<bool> IsPermissionGranted(Permission permission);
    }
}
