namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// Records the events of one activity in the activity log.
    /// </summary>
    public interface IActivityLogger
    {
    }
}
