/*
 * Resolves the app's own rest and JSON services from a started host and sends requests to the
 * running back end. Send serializes the request, starts the call, and pumps the device loop until
 * the task completes, so work queued on the UI thread can run and Result no longer blocks. One
 * fact registers a device and books the employee with PIN 5678 on; the other checks that the
 * access token kept in the application properties is reused while valid and renewed once expired.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using Prism.Ioc;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// RestService as the app's container joins it, against the running back end (BackEndServer).
    /// The punches are Sam's (PIN 5678), whom no other test books on.
    /// </summary>
    public class RestServiceTests
    {
        /// <summary>
        /// Field initializers run in order, so the back end's address is read before the host
        /// starts.
        /// </summary>
        private readonly string _backEnd = BackEndServer.Url;
        /// <summary>
        /// xUnit makes a new instance per fact, so each fact gets its own host and folder.
        /// </summary>
        private readonly DeviceHost _host = DeviceHost.Start("App", Path.Combine(Path.GetTempPath(), "brivavan-rest-" + Guid.NewGuid().ToString("N")));

        private IContainerProvider Container => _host.App.Container;

        /// <summary>The call made on the device's UI thread, as the app makes it, run to its end.</summary>
        private OperationResult Send(object request, string path)
        {
            Task<OperationResult> call = Container.Resolve<IRestService>().SendRequestToBackEnd(Container.Resolve<IJsonManager>().SerializeToJson(request), path);
            // Waiting on the task without pumping the loop would leave anything the call posts to
            // the UI thread unrun.
            _host.Loop.RunUntil(() => call.IsCompleted);
            return call.Result;
        }

        private OperationResult Register() =>
            Send(new RegisterDeviceRequestData { DatabaseId = "BRIVA01", DeviceData = new DeviceData { Manufacturer = "Test", Model = "Host" }, Pin = string.Empty }, "/clockin/1.0/register");

        [Fact]
        public void A_registered_device_books_its_employee_on()
        {
            var device = Assert.IsType<RegisterDeviceResponseData>(Register().ResponseObject);
            // The back end records the new device id in its devices file.
            Assert.Contains(device.ClockInDeviceId, File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "devices.json")));

            OperationResult punch = Send(new PunchRequestData
            {
                DatabaseId = "BRIVA01", CallType = (int)RequestType.BookOn, Pin = "5678", Sin = "100234", ClockInDeviceId = device.ClockInDeviceId, GpsData = new GPSData { Lat = 51.45, Lng = -0.97 }
            }, "/clockin/1.0/punch");

            Assert.False(punch.OperationDetail.IsError);
            var duty = Assert.IsType<PunchResponseData>(punch.ResponseObject);
            // The expected duty id is derived from the day: on day 45 of the year it is 9002000 +
            // 45, giving "9002045".
            Assert.Equal((1002, (9002000 + DateTime.UtcNow.DayOfYear).ToString(), "501"), (duty.EmployeeId, duty.DutyId, duty.SiteCardId));
        }

        [Fact]
        public void A_token_is_kept_while_valid_and_renewed_before_a_call_once_expired()
        {
            var properties = Container.Resolve<IApplicationProperties>();
            Register();
            // The first registration stores a token, and the second keeps the same one.
            var token = (string)properties.GetValueForKey("access_token");
            Register();
            Assert.Equal(token, properties.GetValueForKey("access_token"));

            properties.SaveProperty("access_token", "expired");
            // An expiry only 30 seconds ahead already counts as expired: the next call gets a new
            // token whose expiry is more than 30 minutes ahead.
            properties.SaveProperty("expires_on", DateTimeOffset.UtcNow.AddSeconds(30).ToUnixTimeSeconds());

            Assert.False(Register().OperationDetail.IsError);
            Assert.NotEqual("expired", properties.GetValueForKey("access_token"));
            Assert.True(Convert.ToInt64(properties.GetValueForKey("expires_on")) > DateTimeOffset.UtcNow.AddMinutes(30).ToUnixTimeSeconds());
        }
    }
}
