using GalveTix.Compliance.Database.API;
using Welrotec.Common.Logging.ActivityLogging;

namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity, of one event type, in a tenant's activity log.
    /// </summary>
    public class ActivityLogger : IActivityLogger
    {
        public ActivityLogger(int eventTypeID, IComplianceDatabaseLayer databaseLayer)
        {
            EventTypeID = eventTypeID;
            DatabaseLayer = databaseLayer;
        }

        public int EventTypeID { get; private set; }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }
    }
}
