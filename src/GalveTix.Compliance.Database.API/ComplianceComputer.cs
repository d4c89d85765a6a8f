using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A computer that inventory reports, with the cloud service provider that hosts it, where one does.
    /// The properties that an operator may override (such as ModelNo) keep the inventoried value in a
    /// property of the same name with "Default" after it while they are overridden.
    /// </summary>
    public class ComplianceComputer : DatabaseObject
    {
        [Key(true)]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public int ComplianceComputerTypeID { get; set; }

        public int ComplianceComputerStatusID { get; set; }

        public int ComplianceComputerInventorySourceTypeID { get; set; }

        public int? CloudServiceProviderIDNullable { get; set; }

        /// <summary>
        /// The cloud service provider, 0 where none.
        /// </summary>
        public int CloudServiceProviderID
        {
            get { return CloudServiceProviderIDNullable ?? 0; }
            set { CloudServiceProviderIDNullable = value; }
        }

        /// <summary>
        /// The location (enterprise group) of the computer, whose region its PVU consumption counts in; null where unknown.
        /// </summary>
        public int? LocationID { get; set; }

        /// <summary>
        /// The GroupExID of the computer's location.
        /// </summary>
        public string LocationIDNullable { get; set; }

        /// <summary>
        /// The GroupExID of the computer's corporate unit.
        /// </summary>
        public string BusinessUnitIDNullable { get; set; }

        /// <summary>
        /// The GroupExID of the computer's cost center.
        /// </summary>
        public string CostCenterIDNullable { get; set; }

        /// <summary>
        /// The GroupExID of the computer's category.
        /// </summary>
        public string CategoryIDNullable { get; set; }

        public int? AssignedUserIDNullable { get; set; }

        public int? CalculatedUserIDNullable { get; set; }

        public int? LastLoggedOnUserIDNullable { get; set; }

        /// <summary>
        /// The inventory source that reported the computer, such as "ILMT" for IBM License Metric Tool.
        /// </summary>
        public string InventorySource { get; set; }

        public DateTime? InventoryDate { get; set; }

        public string ManufacturerNullable { get; set; }

        public string IPAddressNullable { get; set; }

        public string MACAddressNullable { get; set; }

        public string SerialNoNullable { get; set; }

        public string HostIdentifyingNumberNullable { get; set; }

        public string ModelNo { get; set; }

        public string ModelNoDefault { get; set; }

        public int NumberOfProcessors { get; set; }

        public int? NumberOfProcessorsDefault { get; set; }

        public int NumberOfCores { get; set; }

        public int? NumberOfCoresDefault { get; set; }

        public int NumberOfLogicalProcessors { get; set; }

        public int? NumberOfLogicalProcessorsDefault { get; set; }

        public int PartialNumberOfProcessors { get; set; }

        public int? PartialNumberOfProcessorsDefault { get; set; }

        public string ProcessorType { get; set; }

        public string ProcessorTypeDefault { get; set; }

        public int MaxClockSpeed { get; set; }

        public int? MaxClockSpeedDefault { get; set; }

        public int NumberOfSockets { get; set; }

        public int? NumberOfSocketsDefault { get; set; }

        public int? AssignedChassisTypeIDNullable { get; set; }

        public int? ChassisTypeIDNullable { get; set; }

        public string OperatingSystem { get; set; }

        public string ServicePack { get; set; }

        public long? TotalMemory { get; set; }

        public long? TotalDiskSpace { get; set; }

        public int? NumberOfHardDrives { get; set; }

        public int? NumberOfDisplayAdapters { get; set; }

        public int? NumberOfNetworkCards { get; set; }

        public int? ComplianceComputerRoleIDNullable { get; set; }

        public int? AssetComplianceStatusIDNullable { get; set; }

        /// <summary>
        /// The asset that the computer is linked to, 0 where none.
        /// </summary>
        public int AssetID { get; set; }

        public string HostID { get; set; }

        public string FirmwareSerialNumber { get; set; }

        public string MachineID { get; set; }

        public string IMEI { get; set; }

        public string EmailAddress { get; set; }

        public string PhoneNo { get; set; }

        public string CreationUser { get; set; }

        public DateTime CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }

        /// <summary>
        /// The computer that hosts this one, where this one is a container; null otherwise.
        /// </summary>
        public int? HostComplianceComputerIDNullable { get; set; }
    }
}
