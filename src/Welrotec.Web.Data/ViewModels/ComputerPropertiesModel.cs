using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Computers;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer (or several, edited together) as its edit form shows it: inventory, hardware, virtual
    /// machine and cloud properties, ownership, custom properties and the related lists' changes.
    /// </summary>
    public class ComputerPropertiesModel : EditModelBase
    {
        public ComputerPropertiesModel()
        {
            Ownership = new ComputerPropertiesModel_Ownership();
            ComputerModel = new OverrideablePropertyModel<string>();
            Processors = new OverrideablePropertyModel<int?>();
            Cores = new OverrideablePropertyModel<int?>();
            Threads = new OverrideablePropertyModel<int?>();
            Sockets = new OverrideablePropertyModel<int?>();
            PartialNoOfProcessors = new OverrideablePropertyModel<int?>();
            ProcessorType = new OverrideablePropertyModel<string>();
            ClockSpeed = new OverrideablePropertyModel<int?>();
            VirtualMachines = new ListChanges<int>();
            AssociatedLicenses = new ListChanges<string, ComputerLicensesConsumptionModel>();
            Notifications = new List<NotificationModel>();
        }

        /// <summary>
        /// A model for editing the computers with the keys together.
        /// </summary>
        public ComputerPropertiesModel(int[] keys)
            : this()
        {
            Ids = keys;
            IsMultiEdit = keys.Length > 1;
        }

        [Key]
        public int ComplianceComputerID { get; set; }

        public int[] Ids { get; set; }

        public bool IsMultiEdit { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The key that stands for "on the premises" among the cloud service providers that host computers.
        /// </summary>
        public const int HostedLocationOptionOnPremises = 0;

        /// <summary>
        /// The computer types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedComplianceComputerTypeIDsForCPW { get; set; }

        public bool HasLinkedAsset { get; set; }

        public bool HasVirtualMachineFollowedHost { get; set; }

        public bool IsPvuModeEnabled { get; set; }

        /// <summary>
        /// Whether the computer is an instance that a cloud service provider runs.
        /// </summary>
        public bool IsCloudInstance
        {
            get { return CloudServiceProviderID != 0 && InventoryDeviceType != 6; }
        }

        /// <summary>
        /// Whether the computer is a host that a cloud service provider runs.
        /// </summary>
        public bool IsCloudHost
        {
            get { return CloudServiceProviderID != 0 && InventoryDeviceType == 6; }
        }

        /// <summary>
        /// Whether the edit gives any of the cloud instance's properties.
        /// </summary>
        public bool IsCloudInstancePropertiesSet
        {
            get { return !string.IsNullOrEmpty(InstanceCloudID) || Cloud_InstanceType != null || Cloud_AvailabilityZone != null || Cloud_InstanceRegion != null || Cloud_LastKnownState != null; }
        }

        /// <summary>
        /// Whether the edit gives any of the cloud host's properties.
        /// </summary>
        public bool IsCloudHostPropertiesSet
        {
            get { return Cloud_InstanceType != null || Cloud_AvailabilityZone != null || Cloud_InstanceRegion != null || Cloud_Host_LastKnownState != null; }
        }

        public bool ShowContainers { get; set; }

        public IList<NotificationModel> Notifications { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public int ComputerTypeID { get; set; }

        /// <summary>
        /// The type of the computer as inventory reports it (the ComplianceComputerType).
        /// </summary>
        public int InventoryDeviceType { get; set; }

        public int Status { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public int? Role { get; set; }

        public int? ComplianceStatus { get; set; }

        public string Manufacturer { get; set; }

        public OverrideablePropertyModel<string> ComputerModel { get; set; }

        public string ComputerModelTPID { get; set; }

        public string IPAddress { get; set; }

        public string MACAddress { get; set; }

        public string SerialNumber { get; set; }

        public string ChassisNumber { get; set; }

        public string FirmwareSerialNumber { get; set; }

        public string MachineID { get; set; }

        public string IMEI { get; set; }

        public string PhoneNo { get; set; }

        public string EmailAddress { get; set; }

        public int? LinkedAssetId { get; set; }

        public string LinkedToAsset { get; set; }

        public string CategoryPath { get; set; }

        public string CategoryGroupExID { get; set; }

        /// <summary>
        /// The tab "Inventory" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Inventory")]
        public LayoutTab Inventory { get; set; }

        public DateTime? LastInventoryDate { get; set; }

        public string LastInventorySource { get; set; }

        public string LastInventorySourceLocalized { get; set; }

        public string InventoryConnectionName { get; set; }

        public string Calculated { get; set; }

        public int? CalculatedUserID { get; set; }

        public string LastLoggedOn { get; set; }

        public int? LastLoggedOnUserID { get; set; }

        /// <summary>
        /// The tab "Hardware" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Hardware")]
        public LayoutTab Hardware { get; set; }

        public string OperatingSystem { get; set; }

        public string ServicePack { get; set; }

        public OverrideablePropertyModel<int?> Processors { get; set; }

        public OverrideablePropertyModel<int?> Cores { get; set; }

        public OverrideablePropertyModel<int?> Threads { get; set; }

        public OverrideablePropertyModel<int?> Sockets { get; set; }

        public OverrideablePropertyModel<int?> PartialNoOfProcessors { get; set; }

        public OverrideablePropertyModel<string> ProcessorType { get; set; }

        public OverrideablePropertyModel<int?> ClockSpeed { get; set; }

        /// <summary>
        /// The memory, in gigabytes.
        /// </summary>
        public double? RAM { get; set; }

        /// <summary>
        /// The disk space, in gigabytes.
        /// </summary>
        public double? Disk { get; set; }

        public int? HardDrives { get; set; }

        public int? DisplayAdapters { get; set; }

        public int? NetworkCards { get; set; }

        public int? AssignedChassisType { get; set; }

        public string InventoryChassisType { get; set; }

        /// <summary>
        /// The tab "Virtual machine" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Virtual machine")]
        public LayoutTab VirtualMachine { get; set; }

        public string VM_Name { get; set; }

        public string VM_GuestFullName { get; set; }

        public string VM_UUID { get; set; }

        public string VM_Location { get; set; }

        public int VM_Type { get; set; }

        public string VM_Pool { get; set; }

        public double? VM_TotalMemory { get; set; }

        public double? VM_MemoryUsage { get; set; }

        public int? VM_CPUUsage { get; set; }

        public int? VM_LastKnownState { get; set; }

        public bool? VM_AffinityEnabled { get; set; }

        public string VM_CPUAffinity { get; set; }

        public string VM_CoreAffinity { get; set; }

        public string VM_PartitionID { get; set; }

        public int? VM_PartitionNumber { get; set; }

        public int? VM_MaxThreads { get; set; }

        public int? VM_Pool_MaxThreads { get; set; }

        public string VM_Pool_ProcessorSet { get; set; }

        public int? VM_Pool_ZoneResMgmtMethod { get; set; }

        public int? VM_Pool_Threads { get; set; }

        public int? VM_Pool_ThreadsPerCore { get; set; }

        /// <summary>
        /// The host of the virtual machine.
        /// </summary>
        public int? ComputerOrVmHostId { get; set; }

        public string Host { get; set; }

        public string HostID { get; set; }

        public bool SyncLocationwithVMHost { get; set; }

        /// <summary>
        /// The virtual machines that the edit added to the host and removed from it.
        /// </summary>
        public ListChanges<int> VirtualMachines { get; set; }

        /// <summary>
        /// The tab "Cloud" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Cloud")]
        public LayoutTab Cloud { get; set; }

        public int CloudServiceProviderID { get; set; }

        public long? CloudServiceInstanceID { get; set; }

        public string InstanceCloudID { get; set; }

        public string Cloud_ImageID { get; set; }

        public string Cloud_Account { get; set; }

        public string Cloud_NetworkID { get; set; }

        public int? Cloud_InstanceType { get; set; }

        public int? Cloud_AvailabilityZone { get; set; }

        public int? Cloud_InstanceRegion { get; set; }

        public int? Cloud_LastKnownState { get; set; }

        public int? Cloud_Host_LastKnownState { get; set; }

        public int? Cloud_InstanceTenancy { get; set; }

        public DateTime? Cloud_LaunchTime { get; set; }

        public string Cloud_LifecycleMode { get; set; }

        public string Cloud_MACAddress { get; set; }

        public int? Cloud_Cores { get; set; }

        public int? Cloud_ThreadsPerCore { get; set; }

        public string Cloud_HostID { get; set; }

        /// <summary>
        /// The tab "Containers" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Containers")]
        public LayoutTab Containers { get; set; }

        public string ImageID { get; set; }

        public string ShortImageID { get; set; }

        public string RepoTags { get; set; }

        public string RepoDigests { get; set; }

        public string ImageType { get; set; }

        public DateTime? ImageCreatedDate { get; set; }

        /// <summary>
        /// The tab "Licenses" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Licenses")]
        public LayoutTab Licenses { get; set; }

        /// <summary>
        /// The licence allocations of the computer that the edit added and updated.
        /// </summary>
        public ListChanges<string, ComputerLicensesConsumptionModel> AssociatedLicenses { get; set; }

        /// <summary>
        /// The tab "Ownership" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Ownership")]
        public LayoutTab OwnershipTab { get; set; }

        public ComputerPropertiesModel_Ownership Ownership { get; set; }

        /// <summary>
        /// The tab "History" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "History")]
        public LayoutTab History { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime LastUpdatedDate { get; set; }
    }
}
