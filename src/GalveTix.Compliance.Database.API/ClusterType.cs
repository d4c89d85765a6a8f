namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of clusters of computers.
    /// </summary>
    public enum ClusterType
    {
        VMwareCluster = 1,
        HyperVCluster = 2,
        OracleRacCluster = 3,
        OtherCluster = 4
    }
}
