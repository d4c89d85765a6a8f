namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// The activities that have their own activity logger.
    /// </summary>
    public enum ActivityLoggerType
    {
        DataImport = 1,
        DataImportOneOff = 2
    }
}
