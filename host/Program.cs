/*
 * Starts a DeviceHost for App or ManagerApp on a data folder and feeds it lines from standard
 * input as commands. A background thread moves the lines into a blocking queue. The main thread
 * pumps the host's loop until a line or the end of input arrives, then enqueues the command for
 * CommandRunner on that loop, settles the host and prints "> done", repeating until the runner has
 * quit.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace BrivaVan.Host
{
    /// <summary>
    /// `dotnet run --project host -- App` (or ManagerApp): the data folder is BRIVAVAN_DATA
    /// (default ./device-data); commands come one a line on standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var appName = args.Length > 0 ? args[0] : "App";
            if (appName != "App" && appName != "ManagerApp")
            {
                Console.WriteLine("usage: BrivaVan.Host App|ManagerApp");
                return 2;
            }
            var host = DeviceHost.Start(appName, Environment.GetEnvironmentVariable("BRIVAVAN_DATA") ?? "device-data");
            if (host.App == null)
            {
                return 1;
            }

            var lines = new BlockingCollection<string>();
            // The thread is a background thread, so a reader blocked in ReadLine does not keep the
            // process alive after Main returns.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var runner = new CommandRunner(host);
            while (!runner.HasQuit)
            {
                string line = null;
                host.Loop.RunUntil(() => lines.TryTake(out line) || lines.IsCompleted);
                // At the end of input TryTake leaves line null, so the command becomes quit.
                line = line ?? "quit";
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                host.Loop.Enqueue(() => runner.Execute(line));
                host.Settle();
                Console.WriteLine("> done");
            }
            return 0;
        }
    }
}
