namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The life cycle status of a licence.
    /// </summary>
    public enum LicenseStatus
    {
    }
}
