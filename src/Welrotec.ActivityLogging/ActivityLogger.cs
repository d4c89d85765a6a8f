using System;
using System.Collections.Generic;
using System.Web;
using GalveTix.Compliance.Database.API;
using Welrotec.Common.Logging.ActivityLogging;

namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity, of one event type, in a tenant's activity log.
    /// </summary>
    public class ActivityLogger : IActivityLogger
    {
        private readonly List<KeyValuePair<ActivityEvent, EventReportParameter[]>> m_Pending = new List<KeyValuePair<ActivityEvent, EventReportParameter[]>>();
        private int? m_SourceTypeID;
        private string m_Source;
        private int? m_TargetTypeID;
        private string m_Target;

        public ActivityLogger(int eventTypeID, IComplianceDatabaseLayer databaseLayer)
        {
            EventTypeID = eventTypeID;
            DatabaseLayer = databaseLayer;
        }

        public int EventTypeID { get; private set; }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        public void AssignSource(int sourceTypeID, string source)
        {
            m_SourceTypeID = sourceTypeID;
            m_Source = source;
        }

        public void AssignTarget(int targetTypeID, string target)
        {
            m_TargetTypeID = targetTypeID;
            m_Target = target;
        }

        public void LogEvent(int eventCategoryID, params EventReportParameter[] parameters)
        {
            var activityEvent = new ActivityEvent
            {
                EventTypeID = EventTypeID,
                EventCategoryID = eventCategoryID,
                EventSourceTypeID = m_SourceTypeID,
                EventSource = m_Source,
                EventTargetTypeID = m_TargetTypeID,
                EventTarget = m_Target,
                OperatorLogin = HttpContext.Current != null && HttpContext.Current.User != null ? HttpContext.Current.User.Identity.Name : null,
                EventDate = DateTime.UtcNow
            };
            m_Pending.Add(new KeyValuePair<ActivityEvent, EventReportParameter[]>(activityEvent, parameters ?? new EventReportParameter[0]));
        }

        public void Flush()
        {
            var session = DatabaseLayer.GetXpoSession();
            foreach (var pending in m_Pending)
            {
                session.Save(pending.Key);
                foreach (EventReportParameter parameter in pending.Value)
                {
                    session.Save(new ActivityEventParameter
                    {
                        ActivityEventID = pending.Key.ActivityEventID,
                        EventParameterTypeID = parameter.EventParameterTypeID,
                        Value = parameter.Value
                    });
                }
            }
            m_Pending.Clear();
        }
    }
}
