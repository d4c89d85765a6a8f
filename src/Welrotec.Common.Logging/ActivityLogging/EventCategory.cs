namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The categories of the activity log's events.
    /// </summary>
    public static class EventCategory
    {
        public const int SAMLAuthenticationFailure = 1001;
    }
}
