namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A subnet that no inventory beacon serves.
    /// </summary>
    public class BeaconUnassignedSubnets
    {
        public int SubnetID { get; set; }

        public string SubnetIP { get; set; }

        public int SubnetBits { get; set; }

        public string SiteName { get; set; }
    }
}
