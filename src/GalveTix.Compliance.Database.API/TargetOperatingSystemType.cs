namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The operating systems to which a licence is restricted.
    /// </summary>
    public enum TargetOperatingSystemType
    {
    }
}
