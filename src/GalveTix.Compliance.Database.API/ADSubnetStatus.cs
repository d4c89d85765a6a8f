namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Whether the devices of a subnet are inventoried.
    /// </summary>
    public enum ADSubnetStatus
    {
        Disabled = 0,
        Enabled = 1
    }
}
