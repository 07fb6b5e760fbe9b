using System;
using System.IO;
using BrivaVan.Host;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Both apps started through the host's platform on an empty data folder. The facts of one
    /// class run one after the other, which Prism's and Xamarin.Forms' static state needs.
    /// </summary>
    public class HostStartTests
    {
        [Fact]
        public void AppOpensOnRegistrationPage()
        {
            var host = DeviceHost.Start("App", EmptyDataFolder());

            Assert.Equal("RegistrationPage", host.TopPage()?.GetType().Name);
        }

        [Fact]
        public void ManagerAppOpensOnRegistrationPageLocationManager()
        {
            var host = DeviceHost.Start("ManagerApp", EmptyDataFolder());

            Assert.Equal("RegistrationPageLocationManager", host.TopPage()?.GetType().Name);
        }

        private static string EmptyDataFolder() => Path.Combine(Path.GetTempPath(), "brivavan-host-" + Guid.NewGuid().ToString("N"));
    }
}
