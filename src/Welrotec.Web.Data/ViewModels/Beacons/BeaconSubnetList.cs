namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A subnet in the list of an inventory beacon's subnets.
    /// </summary>
    public class BeaconSubnetList
    {
        public int SubnetId { get; set; }

        public string SubnetIP { get; set; }

        public int SubnetBits { get; set; }

        public string SubnetAddress { get; set; }

        public string SiteName { get; set; }

        public int? BeaconId { get; set; }

        public bool IsEnabled { get; set; }
    }
}
