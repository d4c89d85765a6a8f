namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The active devices and servers, and how many of each the product's activation lets be managed.
    /// </summary>
    public class ActiveComputerCount
    {
        public int ActiveDevices { get; set; }

        public int ActiveServers { get; set; }

        public int MaxManagedDevices { get; set; }

        public int MaxManagedServers { get; set; }
    }
}
