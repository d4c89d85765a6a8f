namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Counts the active computers and servers.
    /// </summary>
    public static class ActiveComputerCountBuilder
    {
        public static ActiveComputerCount GetActiveComputerCount(IComplianceDatabaseLayer databaseLayer)
        {
            return new ActiveComputerCount
            {
                ActiveComputers = databaseLayer.Procedures.ComputerGetActiveCount(),
                ActiveServers = databaseLayer.Procedures.ServerGetActiveCount()
            };
        }
    }
}
