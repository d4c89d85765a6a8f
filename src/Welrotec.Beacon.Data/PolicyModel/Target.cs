using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A target of the beacon policy: the devices whose name or IP address matches its patterns, or that its
    /// filters and mapped devices, sites and subnets take in.
    /// </summary>
    public class Target
    {
        public Target()
        {
            Filters = new List<FilterBase>();
            MappedDevices = new List<TargetMap>();
            MappedSites = new List<TargetMap>();
            MappedSubnets = new List<TargetMap>();
            Properties = new List<PropertyValue>();
        }

        public int TargetID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string DeviceNamePattern { get; set; }

        public string IPAddressPattern { get; set; }

        public List<FilterBase> Filters { get; set; }

        public List<TargetMap> MappedDevices { get; set; }

        public List<TargetMap> MappedSites { get; set; }

        public List<TargetMap> MappedSubnets { get; set; }

        public List<PropertyValue> Properties { get; set; }
    }
}
