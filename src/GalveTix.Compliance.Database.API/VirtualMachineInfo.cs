/*
 * Maps the virtual machine data of one computer, keyed by its computer ID, with its host, type,
 * state, memory and processor figures, and partition and pool limits. VMTypeID and IsVMTypeIDNull
 * both read VMTypeIDNullable, so callers can use a plain int and still detect a missing type.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The virtual machine properties of a computer that is a virtual machine, with its host.
    /// </summary>
    public class VirtualMachineInfo : DatabaseObject
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        /// <summary>
        /// The name of the virtual machine's computer.
        /// </summary>
        public string ComputerName { get; set; }

        public string FriendlyName { get; set; }

        public int? VMTypeIDNullable { get; set; }

        public bool IsVMTypeIDNull
        {
            get { return VMTypeIDNullable == null; }
        }

        public int VMTypeID
        {
            // A null type reads as 0, the value of VMType.Unspecified, so a missing type and an
            // unspecified one look alike here; IsVMTypeIDNull tells them apart.
            get { return VMTypeIDNullable ?? 0; }
            // Any write stores a value, so setting 0 makes IsVMTypeIDNull false even though
            // VMTypeID still reads 0.
            set { VMTypeIDNullable = value; }
        }

        public int? VMEnabledStateIDNullable { get; set; }

        public bool IsHostAssignedManually { get; set; }

        public int? HostComplianceComputerIDNullable { get; set; }

        public string HostName { get; set; }

        public string GuestFullName { get; set; }

        public string UUID { get; set; }

        public string VMLocation { get; set; }

        public string PoolName { get; set; }

        public long? VMTotalMemory { get; set; }

        public long? VMMemoryUsage { get; set; }

        public int? VMCPUUsage { get; set; }

        public bool? AffinityEnabled { get; set; }

        public string CPUAffinity { get; set; }

        public string CoreAffinity { get; set; }

        public string PartitionID { get; set; }

        public int? PartitionNumber { get; set; }

        public int? MaxNumberOfLogicalProcessors { get; set; }

        public int? PoolMaxNumberOfLogicalProcessorsNullable { get; set; }

        public string PoolProcessorSetNameNullable { get; set; }

        public int? ZoneResourceManagementMethodTypeIDNullable { get; set; }

        public int? PoolNumberOfLogicalProcessorsNullable { get; set; }
    }
}
