namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tables of the compliance database that hold what discovery knows of the network's devices.
    /// </summary>
    public interface IDiscoveryTables
    {
        VirtualizationProductNameTable VirtualizationProductName { get; }

        KnownOracleListenerTable KnownOracleListener { get; }

        KnownOracleServiceTable KnownOracleService { get; }
    }
}
