using System;
using System.IO;
using System.Linq;
using BrivaVan.Host;

namespace BrivaVan.Tests
{
    /// <summary>What the job tests do on the device as its user, each step run on its loop to its end.</summary>
    internal static class Phone
    {
        public static readonly string Photo = Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png");

        /// <summary>
        /// Registers the device with the company code and Alex (PIN 1234) logs in: service delivery
        /// allowed, the selfie his site asks for sent and the toasts answered.
        /// </summary>
        public static void LogInAlex(DeviceHost host, CommandRunner runner)
        {
            Do(host, runner, "set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 1234", "tap Login", "answer Yes", $"photo {Photo}", "tap TakeSelfie", "tap Submit");
            while (host.Dialogs.Showing().Any(d => d.Answers.Contains("tap")))
            {
                Do(host, runner, "answer tap");
            }
        }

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
