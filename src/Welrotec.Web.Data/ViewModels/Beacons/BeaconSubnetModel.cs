namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon with one of its subnets.
    /// </summary>
    public class BeaconSubnetModel
    {
        public int BeaconID { get; set; }

        public string BeaconName { get; set; }

        public bool Enabled { get; set; }

        public int SubnetID { get; set; }

        public string SubnetIP { get; set; }

        public int SubnetBits { get; set; }
    }
}
