/*
 * Hands out loggers that all write through one shared trace source, each prefixing its lines with
 * the name it was made with. Every level method goes through Write, which checks the source's
 * switch before formatting, so a message below the switch's level is never formatted. The
 * overloads that take an exception append its escaped text to the format string, so the caller's
 * arguments still fill the placeholders.
 */
using System;
using System.Diagnostics;

namespace Welrotec.Common.Logging
{
    /// <summary>
    /// Hands out the loggers, which write to the trace listeners of the application.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Starting at Information drops Debug and Trace messages (Verbose) unless the
        /// application's configuration sets another level for this source.
        /// </summary>
        private static readonly TraceSource s_Source = new TraceSource("Welrotec", SourceLevels.Information);

        public static ILogger GetLogger<T>()
        {
            // The logger's name is the type's full name, such as
            // "Welrotec.Common.Logging.DebugStopwatch" for DebugStopwatch.
            return GetLogger(typeof(T).FullName);
        }

        public static ILogger GetLogger(string name)
        {
            // A new logger is made on every call; it holds only its name, so two loggers with the
            // same name write alike.
            return new TraceLogger(name);
        }

        private class TraceLogger : ILogger
        {
            private readonly string m_Name;

            public TraceLogger(string name)
            {
                m_Name = name;
            }

            public bool IsDebugEnabled
            {
                get { return s_Source.Switch.ShouldTrace(TraceEventType.Verbose); }
            }

            public bool IsWarnEnabled
            {
                get { return s_Source.Switch.ShouldTrace(TraceEventType.Warning); }
            }

            public void Debug(string format, params object[] args)
            {
                Write(TraceEventType.Verbose, format, args);
            }

            public void Debug(Exception exception, string format, params object[] args)
            {
                Write(TraceEventType.Verbose, format + " " + Escape(exception), args);
            }

            public void Trace(string format, params object[] args)
            {
                // Trace writes at Verbose just as Debug does, so the two cannot be told apart in
                // the output.
                Write(TraceEventType.Verbose, format, args);
            }

            public void Warn(string format, params object[] args)
            {
                Write(TraceEventType.Warning, format, args);
            }

            public void Warn(Exception exception, string format, params object[] args)
            {
                Write(TraceEventType.Warning, format + " " + Escape(exception), args);
            }

            public void Info(string format, params object[] args)
            {
                Write(TraceEventType.Information, format, args);
            }

            public void Info(Exception exception, string format, params object[] args)
            {
                Write(TraceEventType.Information, format + " " + Escape(exception), args);
            }

            public void Error(string format, params object[] args)
            {
                Write(TraceEventType.Error, format, args);
            }

            public void Error(Exception exception, string format, params object[] args)
            {
                Write(TraceEventType.Error, format + " " + Escape(exception), args);
            }

            /// <summary>
            /// The exception's text, its braces doubled so that String.Format writes them as they are.
            /// </summary>
            private static string Escape(Exception exception)
            {
                // Convert.ToString gives an empty string for a null exception, leaving only the
                // trailing space; text such as "{x}" becomes "{{x}}" so that String.Format prints
                // "{x}".
                return Convert.ToString(exception).Replace("{", "{{").Replace("}", "}}");
            }

            private void Write(TraceEventType eventType, string format, object[] args)
            {
                if (s_Source.Switch.ShouldTrace(eventType))
                {
                    // Each line is written with event ID 0 as "name: message".
                    s_Source.TraceEvent(eventType, 0, m_Name + ": " + String.Format(format, args));
                }
            }
        }
    }
}
