/*
 * Queues activity log events in memory and writes them to the database only when Flush or Close
 * runs. AssignSource and AssignTarget set values that later LogEvent calls copy into each event.
 * The short LogEvent overload forwards to the full one, which builds the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Common.Logging.ActivityLogging;

namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity, of one event type, in a tenant's activity log.
    /// </summary>
    public class ActivityLogger : IActivityLogger
    {
        /// <summary>
        /// Filled by LogEvent and emptied by Flush; nothing is written before Flush runs.
        /// </summary>
        private readonly List<ActivityLogEvent> m_Pending = new List<ActivityLogEvent>();
        private int m_SourceTypeID;
        private string m_SourceName;
        private int m_TargetTypeID;
        private string m_TargetName;

        public ActivityLogger(int eventTypeID, IComplianceDatabaseLayer databaseLayer)
        {
            // Becomes the ActivityTypeID of every queued event, kept apart from the per-event type
            // that LogEvent takes.
            EventTypeID = eventTypeID;
            DatabaseLayer = databaseLayer;
        }

        public int EventTypeID { get; private set; }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        public void AssignSource(int sourceTypeID, string name)
        {
            m_SourceTypeID = sourceTypeID;
            m_SourceName = name;
        }

        public void AssignTarget(int targetTypeID, string name)
        {
            m_TargetTypeID = targetTypeID;
            m_TargetName = name;
        }

        public void LogEvent(int eventTypeID, params EventReportParameter[] parameters)
        {
            // Uses the target last set by AssignTarget and an empty session UID.
            LogEvent(new ActivityEventTarget(m_TargetTypeID, m_TargetName), eventTypeID, Guid.Empty, parameters);
        }

        public void LogEvent(ActivityEventTarget target, int eventTypeID, Guid sessionUID, params EventReportParameter[] parameters)
        {
            // Source and target are copied at this point, so a later AssignSource leaves queued
            // events as they are. Parameters join one per line: type 5 with value "x" and type 7
            // with value "y" give "5=x\n7=y", and no parameters give an empty string.
            m_Pending.Add(new ActivityLogEvent
            {
                ActivityTypeID = EventTypeID,
                SourceTypeID = m_SourceTypeID,
                SourceName = m_SourceName,
                TargetTypeID = target.TargetTypeID,
                TargetName = target.Name,
                EventTypeID = eventTypeID,
                SessionUID = sessionUID,
                Parameters = String.Join("\n", parameters.Select(p => p.EventParameterTypeID + "=" + p.Value)),
                EventDate = DateTime.UtcNow
            });
        }

        public void Flush()
        {
            var session = DatabaseLayer.GetXpoSession();
            foreach (ActivityLogEvent logEvent in m_Pending)
            {
                session.Save(logEvent);
            }
            // Reached only after the loop has saved every event, so an exception from Save leaves
            // the whole queue in place.
            m_Pending.Clear();
        }

        public void Close()
        {
            Flush();
        }
    }
}
