namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The kinds of target of the activity log's events.
    /// </summary>
    public static class EventTargetTypes
    {
        public const int Process = 1;
    }
}
