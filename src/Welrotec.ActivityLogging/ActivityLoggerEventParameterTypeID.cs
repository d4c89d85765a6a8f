namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// The kinds of parameter that the activity loggers' own events report.
    /// </summary>
    public enum ActivityLoggerEventParameterTypeID
    {
        ErrorMessage = 5
    }
}
