using System;

namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity in the activity log.
    /// </summary>
    public interface IActivityLogger
    {
        /// <summary>
        /// Sets the source that the following events come from.
        /// </summary>
        void AssignSource(int sourceTypeID, string name);

        /// <summary>
        /// Sets the target that the following events without their own target are about.
        /// </summary>
        void AssignTarget(int targetTypeID, string name);

        void LogEvent(int eventTypeID, params EventReportParameter[] parameters);

        void LogEvent(ActivityEventTarget target, int eventTypeID, Guid sessionUID, params EventReportParameter[] parameters);

        /// <summary>
        /// Writes the events logged so far to the activity log.
        /// </summary>
        void Flush();

        /// <summary>
        /// Writes what is left and ends the activity.
        /// </summary>
        void Close();
    }
}
