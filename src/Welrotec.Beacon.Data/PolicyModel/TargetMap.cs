namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A device, site or subnet that a target takes in or leaves out.
    /// </summary>
    public class TargetMap
    {
        public int ID { get; set; }

        public bool Include { get; set; }

        public string Name { get; set; }

        public string DNSFullName { get; set; }

        public string IPAddress { get; set; }
    }
}
