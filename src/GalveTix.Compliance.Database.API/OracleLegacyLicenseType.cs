namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The legacy Oracle licence types.
    /// </summary>
    public enum OracleLegacyLicenseType
    {
    }
}
