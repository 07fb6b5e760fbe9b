/*
 * Logging contract with six levels; every level takes a plain message or a format with params
 * arguments, and only Error and Fatal also accept an Exception.
 */
using System;

namespace BrivaVan.Interfaces
{
    public interface ILoggingService
    {
        /// <summary>
        /// A call with a single string binds to this single-string overload, not to the params
        /// overload with an empty array.
        /// </summary>
        void Info(string message);
        void Info(string format, params object[] args);
        void Error(string message);
        void Error(string format, params object[] args);
        void Error(Exception e, string message);
        void Error(Exception e, string format, params object[] args);
        void Fatal(string message);
        void Fatal(string format, params object[] args);
        void Fatal(Exception e, string message);
        void Fatal(Exception e, string format, params object[] args);
        void Debug(string message);
        void Debug(string format, params object[] args);
        void Trace(string message);
        void Trace(string format, params object[] args);
        void Warn(string message);
        void Warn(string format, params object[] args);
    }
}
