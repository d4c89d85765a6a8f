using GalveTix.Compliance.Database.API;

namespace GalveTix.Database
{
    /// <summary>
    /// Counts the active devices and servers against what the product's activation lets be managed.
    /// </summary>
    public static class ActiveComputerCountBuilder
    {
        /// <summary>
        /// The active devices and servers of the tenant, with the activation's limits.
        /// </summary>
        public static ActiveComputerCount GetActiveComputerCount(IComplianceDatabaseLayer databaseLayer)
        {
            return new ActiveComputerCount
            {
                ActiveDevices = databaseLayer.Procedures.ComputerGetActiveCount(),
                ActiveServers = databaseLayer.Procedures.ServerGetActiveCount(),
                MaxManagedDevices = ProductActivation.Instance.GetMaxManagedDevices(),
                MaxManagedServers = ProductActivation.Instance.GetMaxManagedServers()
            };
        }
    }
}
