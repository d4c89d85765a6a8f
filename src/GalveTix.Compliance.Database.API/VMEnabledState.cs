namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The states of virtual machines and cloud instances.
    /// </summary>
    public enum VMEnabledState
    {
        Unknown = 0,
        Running = 1,
        Stopped = 2,
        Suspended = 3,
        Terminated = 4
    }
}
