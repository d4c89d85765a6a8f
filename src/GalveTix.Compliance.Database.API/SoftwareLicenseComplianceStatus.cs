namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The compliance status of a licence.
    /// </summary>
    public enum SoftwareLicenseComplianceStatus
    {
    }
}
