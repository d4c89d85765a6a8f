namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of computers, as the edit form names them.
    /// </summary>
    public enum ComputerTypeID
    {
        COMPUTER = 1,
        VMHOST = 2,
        VM = 3,
        INSTANCE = 4,
        HOST = 6,
        IMAGE = 8
    }
}
