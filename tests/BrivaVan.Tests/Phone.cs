using System;
using System.IO;
using System.Linq;
using BrivaVan.Host;

namespace BrivaVan.Tests
{
    /// <summary>What the job tests do on the device as its user, each step run on its loop to its end.</summary>
    internal static class Phone
    {
        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        public static string Do(DeviceHost host, CommandRunner runner, params string[] commands) =>
            string.Concat(commands.Select(command => Run(host, () => runner.Execute(command))));

        /// <summary>Runs the action on the device's loop to its end and returns what the device printed.</summary>
        public static string Run(DeviceHost host, Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                host.Loop.Enqueue(action);
                host.Settle();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
