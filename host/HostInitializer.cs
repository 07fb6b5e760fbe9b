using Android.Shared.Sources.Utilities;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using Prism;
using Prism.Ioc;

namespace BrivaVan.Host
{
    /// <summary>
    /// Gives the Prism container the device's versions of what Android's AndroidInitializer
    /// registers; the sync service is BrivaVan.Data's own (Android had AndroidSyncService).
    /// </summary>
    public class HostInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IOperatingSystemMethods, HostOperatingSystemMethods>();
            containerRegistry.Register<IDeviceInfo, HostDeviceInfo>();
            containerRegistry.Register<IImageResizer, HostImageResizer>();
            containerRegistry.Register<IFileHelper, FileHelper>();
            containerRegistry.Register<ISyncService, ZumeroSyncService>();
        }
    }
}
