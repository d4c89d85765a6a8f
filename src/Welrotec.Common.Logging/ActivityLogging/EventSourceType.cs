namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The kinds of source of the activity log's events.
    /// </summary>
    public static class EventSourceType
    {
        public const int System = 1;

        public const int User = 2;
    }
}
