namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The kinds of parameter that an activity log event reports.
    /// </summary>
    public enum EventParameterTypeID
    {
        FileName = 1,
        FileSize = 2,
        ResultMessage = 3,
        UserName = 4,
        ErrorMessage = 5,
        DataLoaderHostMachine = 6
    }
}
