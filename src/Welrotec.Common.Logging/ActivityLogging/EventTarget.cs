namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// What an activity log event is about.
    /// </summary>
    public enum EventTarget
    {
        Purchases_Upload = 1,
        Purchases_BaselineImport = 2,
        DataLoaderConsole = 3,
        Operations_DataLoaderSchedule = 4
    }
}
