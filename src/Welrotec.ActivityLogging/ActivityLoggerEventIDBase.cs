namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Events that the IBM Passport Advantage upload logs when it fails.
    /// </summary>
    public enum ActivityLoggerEventIDBase
    {
        PAFileNotFoundException = 101,
        PAFileLoadException = 102,
        PAIOException = 103,
        PAException = 104
    }
}
