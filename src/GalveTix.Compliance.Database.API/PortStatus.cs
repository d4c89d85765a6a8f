namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How far a host's licences port to the other hosts of its cluster.
    /// </summary>
    public enum PortStatus
    {
        None = 0,
        Full = 1
    }
}
