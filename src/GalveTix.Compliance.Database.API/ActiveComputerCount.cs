namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The numbers of active computers and of active servers, which the product's licence limits.
    /// </summary>
    public class ActiveComputerCount
    {
        public int ActiveComputers { get; set; }

        public int ActiveServers { get; set; }
    }
}
