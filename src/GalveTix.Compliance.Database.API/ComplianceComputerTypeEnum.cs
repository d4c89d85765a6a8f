namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of computers, as the core logic names them.
    /// </summary>
    public enum ComplianceComputerTypeEnum
    {
        COMPUTER = 1,
        VMHOST = 2,
        VM = 3,
        INSTANCE = 4,
        HOST = 6,
        UNKNOWN = 7
    }
}
