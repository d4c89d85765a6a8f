namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tenancies of cloud instances.
    /// </summary>
    public enum ComplianceComputerAWSHostTenancy
    {
        DEFAULT = 1,
        DEDICATED = 2,
        HOST = 3
    }
}
