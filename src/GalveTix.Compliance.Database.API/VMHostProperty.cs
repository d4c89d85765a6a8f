using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cloud properties of a host of virtual machines that a cloud provider runs.
    /// </summary>
    public class VMHostProperty : DatabaseObject
    {
        [Key]
        public int HostComplianceComputerID { get; set; }

        public int? CloudServiceInstanceTypeIDNullable { get; set; }

        public int? AvailabilityZoneIDNullable { get; set; }

        public int? CloudServiceRegionIDNullable { get; set; }

        public int? PowerStateNullable { get; set; }

        public int? VMTypeIDNullable { get; set; }

        public System.DateTime? AllocationTimeNullable { get; set; }
    }
}
