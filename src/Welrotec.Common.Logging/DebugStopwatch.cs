using System;
using System.Diagnostics;

namespace Welrotec.Common.Logging
{
    /// <summary>
    /// Times a stretch of work and writes its time to a logger's debug output when it stops.
    /// </summary>
    public sealed class DebugStopwatch : IDisposable
    {
        private readonly ILogger m_Logger;
        private readonly string m_Name;
        private readonly Stopwatch m_Stopwatch = Stopwatch.StartNew();

        public DebugStopwatch(ILogger logger, string name)
        {
            m_Logger = logger;
            m_Name = name;
        }

        public TimeSpan Elapsed
        {
            get { return m_Stopwatch.Elapsed; }
        }

        public void Stop()
        {
            if (m_Stopwatch.IsRunning)
            {
                m_Stopwatch.Stop();
                m_Logger.Debug("{0} took {1} seconds.", m_Name, m_Stopwatch.Elapsed.TotalSeconds);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
