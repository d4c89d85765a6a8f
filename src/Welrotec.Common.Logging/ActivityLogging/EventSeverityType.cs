namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The severities of the activity log's events.
    /// </summary>
    public static class EventSeverityType
    {
        public const int Info = 1;

        public const int Warning = 2;

        public const int Error = 3;
    }
}
