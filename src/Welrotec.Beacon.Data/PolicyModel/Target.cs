namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A target of the beacon policy: the devices whose name or IP address matches its patterns.
    /// </summary>
    public class Target
    {
        public int TargetID { get; set; }

        public string Name { get; set; }

        public string DeviceNamePattern { get; set; }

        public string IPAddressPattern { get; set; }
    }
}
