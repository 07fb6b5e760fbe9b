/*
 * Starts the back end once for the whole test run, as a separate dotnet process, on the first read
 * of Url, and publishes its address in BRIVAVAN_API_URL. The assembly attribute runs the tests one
 * at a time, because every test reaches this one server and its data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrivaVan.Tests
{
    /// <summary>
    /// The replacement back end (stubs/BackEnd), started once for the test run on a free loopback
    /// port with a fresh data folder; BRIVAVAN_API_URL points the app at it.
    /// </summary>
    public static class BackEndServer
    {
        private static readonly Lazy<string> _url = new Lazy<string>(Start);

        public static string Url => _url.Value;

        public static string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-backend-" + Guid.NewGuid().ToString("N"));

        private static string Start()
        {
            // Port 0 makes the system choose a free loopback port, which is read and then released
            // so the back end can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var url = "http://127.0.0.1:" + port;
            var dll = Path.Combine(AppContext.BaseDirectory, "backend", "BackEnd.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url} --data \"{DataFolder}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both output streams are read and discarded so that the redirected pipes never fill
            // and block the child.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Kills the whole process tree when the test process exits; an error from a process
            // that is already gone is swallowed.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(true); } catch { } };
            using (var client = new HttpClient())
            {
                // Polls up to 100 times, 200 ms apart, for about 20 s in all. A refused connection
                // surfaces from Result as an AggregateException, while any HTTP response, even an
                // error status, means the server is listening.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetAsync(url + "/logo.png").Result.Dispose();
                        Environment.SetEnvironmentVariable("BRIVAVAN_API_URL", url);
                        return url;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            throw new InvalidOperationException("The back end did not start at " + url);
        }
    }
}
