namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A range of IP addresses that a beacon rule's run took in or left out.
    /// </summary>
    public class IPAddressRange
    {
        public bool Include { get; set; }

        public uint IPAddressRangeFrom { get; set; }

        public uint IPAddressRangeTo { get; set; }
    }
}
