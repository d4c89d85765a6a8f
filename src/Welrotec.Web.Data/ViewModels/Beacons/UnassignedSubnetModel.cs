namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A subnet, with the beacon it is assigned to if any.
    /// </summary>
    public class UnassignedSubnetModel
    {
        public int SubnetID { get; set; }

        public string SubnetIP { get; set; }

        public int SubnetBits { get; set; }

        public string SiteName { get; set; }

        public int? BeaconID { get; set; }

        public bool IsEnabled { get; set; }
    }
}
