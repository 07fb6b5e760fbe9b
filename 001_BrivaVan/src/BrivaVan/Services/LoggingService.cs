/*
 * Writes log messages at six levels to one text file in local storage. Each public overload
 * formats its message if needed and passes it, with a level tag, to Write, which stamps and
 * appends it under a shared lock.
 */
using System;
using System.IO;
using BrivaVan.Interfaces;

namespace BrivaVan.Services
{
    /// <summary>
    /// Appends one line per message to file1.txt in the app's local storage, the file that
    /// MessagingService attaches when the log is sent.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// Static, so appends from every instance in this process are serialized.
        /// </summary>
        private static readonly object _fileLock = new object();

        /// <summary>
        /// Resolved on every write. The first append creates the file if it is absent.
        /// </summary>
        private static string LogFilePath => Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, "file1.txt");

        public void Info(string message) => Write("INFO", message);
        /// <summary>
        /// The format overloads run string.Format before Write, so a format naming more
        /// placeholders than args throws before anything is written.
        /// </summary>
        public void Info(string format, params object[] args) => Write("INFO", string.Format(format, args));
        public void Error(string message) => Write("ERROR", message);
        public void Error(string format, params object[] args) => Write("ERROR", string.Format(format, args));
        public void Error(Exception e, string message) => Write("ERROR", message, e);
        public void Error(Exception e, string format, params object[] args) => Write("ERROR", string.Format(format, args), e);
        public void Fatal(string message) => Write("FATAL", message);
        public void Fatal(string format, params object[] args) => Write("FATAL", string.Format(format, args));
        public void Fatal(Exception e, string message) => Write("FATAL", message, e);
        public void Fatal(Exception e, string format, params object[] args) => Write("FATAL", string.Format(format, args), e);
        public void Debug(string message) => Write("DEBUG", message);
        public void Debug(string format, params object[] args) => Write("DEBUG", string.Format(format, args));
        public void Trace(string message) => Write("TRACE", message);
        public void Trace(string format, params object[] args) => Write("TRACE", string.Format(format, args));
        public void Warn(string message) => Write("WARN", message);
        public void Warn(string format, params object[] args) => Write("WARN", string.Format(format, args));

        private static void Write(string level, string message, Exception e = null)
        {
            // Local time to the millisecond, then the level and the message, separated by single
            // spaces.
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";
            if (e != null)
            {
                // The exception's text, with its stack trace, goes on the following lines, so one
                // entry can span several lines.
                line += Environment.NewLine + e;
            }
            lock (_fileLock)
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }
    }
}
