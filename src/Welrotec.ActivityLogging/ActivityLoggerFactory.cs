using GalveTix.Compliance.Database.API;
using Welrotec.Common.Logging.ActivityLogging;

namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Creates the activity loggers that write to a tenant's activity log.
    /// </summary>
    public static class ActivityLoggerFactory
    {
        public static IActivityLogger Create(int eventTypeID, IComplianceDatabaseLayer databaseLayer)
        {
            return new ActivityLogger(eventTypeID, databaseLayer);
        }

        public static IActivityLogger Create(ActivityLoggerType loggerType, IComplianceDatabaseLayer databaseLayer)
        {
            return Create((int)loggerType, databaseLayer);
        }
    }
}
