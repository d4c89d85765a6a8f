namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The sources of computers' inventory that the code names.
    /// </summary>
    public enum ComplianceComputerInventorySourceTypeEnum
    {
        Manual = 1
    }
}
