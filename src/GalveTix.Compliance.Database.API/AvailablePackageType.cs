namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kinds of available package.
    /// </summary>
    public enum AvailablePackageType
    {
        Beacon = 1,

        Agent = 2
    }
}
