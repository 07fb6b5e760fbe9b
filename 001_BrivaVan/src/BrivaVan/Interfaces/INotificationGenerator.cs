/*
 * Async notification returning a bool; it takes a TimeSpan duration, a configuration manager and
 * an optional isImportant flag.
 */
using System;
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface INotificationGenerator
    {
        Task<bool> Notify(string title, string message, TimeSpan duration, IConfigurationManager configurationManager, bool isImportant = false);
    }
}
