namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// Where an activity log event comes from.
    /// </summary>
    public enum ActivitySource
    {
        System = 1,
        Web = 2,
        Database = 3
    }
}
