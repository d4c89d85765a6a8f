/*
 * Declares the log writer that the logging helpers build on: each level takes a format with
 * arguments, optionally after an exception, and DebugStopwatch, made by
 * LoggerExtensions.StartDebugStopwatch, reports its timings through Debug.
 */
using System;

namespace Welrotec.Common.Logging
{
    /// <summary>
    /// Writes the log messages of one class.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Only the debug and warn levels expose whether they are enabled.
        /// </summary>
        bool IsDebugEnabled { get; }

        bool IsWarnEnabled { get; }

        void Debug(string format, params object[] args);

        void Debug(Exception exception, string format, params object[] args);

        void Trace(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Warn(Exception exception, string format, params object[] args);

        void Info(string format, params object[] args);

        void Info(Exception exception, string format, params object[] args);

        void Error(string format, params object[] args);

        void Error(Exception exception, string format, params object[] args);
    }
}
