namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The types of the parameters of the activity log's events.
    /// </summary>
    public static class EventParameterType
    {
        public const int Message = 1;

        public const int RequestUID = 2;
    }
}
