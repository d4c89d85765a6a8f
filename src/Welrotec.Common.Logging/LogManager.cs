using System;
using System.Diagnostics;

namespace Welrotec.Common.Logging
{
    /// <summary>
    /// Hands out the loggers, which write to the trace listeners of the application.
    /// </summary>
    public static class LogManager
    {
        private static readonly TraceSource s_Source = new TraceSource("Welrotec", SourceLevels.Information);

        public static ILogger GetLogger<T>()
        {
            return new TraceLogger(typeof(T).FullName);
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

            public void Debug(string format, params object[] args)
            {
                s_Source.TraceEvent(TraceEventType.Verbose, 0, m_Name + ": " + String.Format(format, args));
            }
        }
    }
}
