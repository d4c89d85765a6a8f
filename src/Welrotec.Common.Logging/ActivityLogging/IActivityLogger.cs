namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity in the activity log.
    /// </summary>
    public interface IActivityLogger
    {
        /// <summary>
        /// Gives the activity's events their source (an <see cref="EventSourceType"/>) and its name.
        /// </summary>
        void AssignSource(int sourceTypeID, string source);

        /// <summary>
        /// Gives the activity's events their target (an <see cref="EventTargetTypes"/> value) and its name.
        /// </summary>
        void AssignTarget(int targetTypeID, string target);

        /// <summary>
        /// Records an event of the category (an <see cref="EventCategory"/> value) with its parameters; it is written at the next <see cref="Flush"/>.
        /// </summary>
        void LogEvent(int eventCategoryID, params EventReportParameter[] parameters);

        /// <summary>
        /// Writes the recorded events to the activity log.
        /// </summary>
        void Flush();
    }
}
