/*
 * Wraps one ComplianceComputer row so the core logic can read and edit a computer through a single
 * object, together with its virtual machine data, cloud and host details, groups, users and custom
 * property values. Most scalar properties pass straight through to the row or to the VM object, so
 * a set writes that object at once and the adapter keeps no copy. The constructor fills every
 * related object with an empty placeholder, and callers replace these after loading. Custom
 * property names and values come from the two lists handed to the constructor and are looked up by
 * name, then by type-property ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a computer, as the core logic loads and saves them: the computer's row, its virtual
    /// machine row, its cloud instance or cloud host row, the groups and users it belongs to, and its custom
    /// property values. The computer's own properties read and write its row.
    /// </summary>
    public class ComputerPropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// Type properties as the caller gave them; lookups use the whole list, with no filter by
        /// computer type.
        /// </summary>
        private readonly IList<ComplianceComputerTypeProperty> m_CustomProperties;
        /// <summary>
        /// Stored values that GetPropertyValue searches; kept apart from
        /// ComplianceComputerPropertyValueCollection, which the constructor starts empty.
        /// </summary>
        private readonly IList<ComplianceComputerPropertyValue> m_CustomPropertyValues;

        /// <summary>
        /// A null computer throws NullReferenceException here, because its type ID is read for
        /// SubTypeID.
        /// </summary>
        public ComputerPropertyAdapter(ComplianceComputer computer, IList<ComplianceComputerTypeProperty> customProperties, IList<ComplianceComputerPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.Host)
        {
            ComplianceComputer = computer;
            SubTypeID = computer.ComplianceComputerTypeID;
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            ComplianceComputerPropertyValueCollection = new ComplianceComputerPropertyValueCollection();
            // Binds the VM placeholder to the computer's ID as it is now; a later set of
            // ComplianceComputerID does not reach it.
            VM = new VirtualMachineInfo { ComplianceComputerID = computer.ComplianceComputerID };
            CloudServiceInstanceProperty = new CloudServiceInstance();
            HostProperty = new VMHostProperty();
            // Groups start as GroupEx(0) and users as empty UserInfo objects, so their getters
            // return an object rather than null until real values are loaded.
            Location = new GroupEx(0);
            Department = new GroupEx(0);
            CostCenter = new GroupEx(0);
            Category = new GroupEx(0);
            AssignedUser = new UserInfo();
            CalculatedUser = new UserInfo();
            LastLoggedOnUser = new UserInfo();
            AccessAllowed = PropertyAdapterAccess.Write;
        }

        /// <summary>
        /// The computer's row.
        /// </summary>
        public ComplianceComputer ComplianceComputer { get; private set; }

        /// <summary>
        /// The computer's virtual machine row (a new one where it is not a virtual machine).
        /// </summary>
        public VirtualMachineInfo VM { get; set; }

        /// <summary>
        /// The host of the virtual machine, where it has one.
        /// </summary>
        public ComplianceComputer VMHost { get; set; }

        /// <summary>
        /// Starts as an empty CloudServiceInstance, and HostProperty as an empty VMHostProperty, so
        /// both are non-null before loading.
        /// </summary>
        public CloudServiceInstance CloudServiceInstanceProperty { get; set; }

        public VMHostProperty HostProperty { get; set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        /// <summary>
        /// These flags are only stored here; nothing in this class reads them.
        /// </summary>
        public bool IsMultiEdit { get; set; }

        public bool IsMultiValuedLocation { get; set; }

        public bool IsMultiValuedCostCenter { get; set; }

        public bool IsMultiValuedDepartment { get; set; }

        public bool IsMultiValuedCategory { get; set; }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Category { get; set; }

        /// <summary>
        /// The region of the computer's location.
        /// </summary>
        public RegionI18N Region { get; set; }

        /// <summary>
        /// CalculatedUser and LastLoggedOnUser are settable here; an asset adapter reads them
        /// through its ComputerProperties.
        /// </summary>
        public UserInfo AssignedUser { get; set; }

        public UserInfo CalculatedUser { get; set; }

        public UserInfo LastLoggedOnUser { get; set; }

        /// <summary>
        /// Null means no asset is linked; HasLinkedAsset tests only this.
        /// </summary>
        public Asset LinkedAsset { get; set; }

        public bool HasLinkedAsset
        {
            get { return LinkedAsset != null; }
        }

        public ChassisType ChassisType { get; set; }

        public string InventoryAgent { get; set; }

        public string InventoryAgentLocalized { get; set; }

        public string InventoryConnectionName { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public ComplianceComputerPropertyValueCollection ComplianceComputerPropertyValueCollection { get; set; }

        /// <summary>
        /// Writes only the computer row; VM.ComplianceComputerID keeps the value set in the
        /// constructor.
        /// </summary>
        public int ComplianceComputerID
        {
            get { return ComplianceComputer.ComplianceComputerID; }
            set { ComplianceComputer.ComplianceComputerID = value; }
        }

        /// <summary>
        /// Has no setter, so neither the type nor the SubTypeID taken from it can change through
        /// the adapter.
        /// </summary>
        public int ComputerTypeID
        {
            get { return ComplianceComputer.ComplianceComputerTypeID; }
        }

        public int ComplianceComputerStatusID
        {
            get { return ComplianceComputer.ComplianceComputerStatusID; }
            set { ComplianceComputer.ComplianceComputerStatusID = value; }
        }

        public int? CloudServiceProviderID
        {
            get { return ComplianceComputer.CloudServiceProviderIDNullable; }
        }

        public string ComputerName
        {
            get { return ComplianceComputer.ComputerName; }
            set { ComplianceComputer.ComputerName = value; }
        }

        public string ModelNo
        {
            get { return ComplianceComputer.ModelNo; }
        }

        public string CreationUser
        {
            get { return ComplianceComputer.CreationUser; }
        }

        public string DomainName
        {
            get { return ComplianceComputer.DomainName; }
            set { ComplianceComputer.DomainName = value; }
        }

        /// <summary>
        /// Maps to the nullable role ID on the row, so null can be both read and written.
        /// </summary>
        public int? ComputerRoleID
        {
            get { return ComplianceComputer.ComplianceComputerRoleIDNullable; }
            set { ComplianceComputer.ComplianceComputerRoleIDNullable = value; }
        }

        public int? AssetComplianceStatusID
        {
            get { return ComplianceComputer.AssetComplianceStatusIDNullable; }
            set { ComplianceComputer.AssetComplianceStatusIDNullable = value; }
        }

        /// <summary>
        /// This property and the next four read the row's Nullable-suffixed members and have no
        /// setter, so they cannot be edited through the adapter.
        /// </summary>
        public string Manufacturer
        {
            get { return ComplianceComputer.ManufacturerNullable; }
        }

        public string IPAddress
        {
            get { return ComplianceComputer.IPAddressNullable; }
        }

        public string MACAddress
        {
            get { return ComplianceComputer.MACAddressNullable; }
        }

        public string SerialNumber
        {
            get { return ComplianceComputer.SerialNoNullable; }
        }

        public string HostIdentifyingNumber
        {
            get { return ComplianceComputer.HostIdentifyingNumberNullable; }
        }

        /// <summary>
        /// The inventory figures from here to PhoneNo write the row directly when set, unlike the
        /// read-only identifiers above.
        /// </summary>
        public DateTime? InventoryDate
        {
            get { return ComplianceComputer.InventoryDate; }
            set { ComplianceComputer.InventoryDate = value; }
        }

        public string OperatingSystem
        {
            get { return ComplianceComputer.OperatingSystem; }
            set { ComplianceComputer.OperatingSystem = value; }
        }

        public string ServicePack
        {
            get { return ComplianceComputer.ServicePack; }
            set { ComplianceComputer.ServicePack = value; }
        }

        public long? TotalMemory
        {
            get { return ComplianceComputer.TotalMemory; }
            set { ComplianceComputer.TotalMemory = value; }
        }

        public long? TotalDiskSpace
        {
            get { return ComplianceComputer.TotalDiskSpace; }
            set { ComplianceComputer.TotalDiskSpace = value; }
        }

        public int? NumberOfHardDrives
        {
            get { return ComplianceComputer.NumberOfHardDrives; }
            set { ComplianceComputer.NumberOfHardDrives = value; }
        }

        public int? NumberOfDisplayAdapters
        {
            get { return ComplianceComputer.NumberOfDisplayAdapters; }
            set { ComplianceComputer.NumberOfDisplayAdapters = value; }
        }

        public int? NumberOfNetworkCards
        {
            get { return ComplianceComputer.NumberOfNetworkCards; }
            set { ComplianceComputer.NumberOfNetworkCards = value; }
        }

        public string HostID
        {
            get { return ComplianceComputer.HostID; }
            set { ComplianceComputer.HostID = value; }
        }

        public string FirmwareSerialNumber
        {
            get { return ComplianceComputer.FirmwareSerialNumber; }
            set { ComplianceComputer.FirmwareSerialNumber = value; }
        }

        public string MachineID
        {
            get { return ComplianceComputer.MachineID; }
            set { ComplianceComputer.MachineID = value; }
        }

        public string IMEI
        {
            get { return ComplianceComputer.IMEI; }
            set { ComplianceComputer.IMEI = value; }
        }

        public string EmailAddress
        {
            get { return ComplianceComputer.EmailAddress; }
            set { ComplianceComputer.EmailAddress = value; }
        }

        public string PhoneNo
        {
            get { return ComplianceComputer.PhoneNo; }
            set { ComplianceComputer.PhoneNo = value; }
        }

        /// <summary>
        /// From here on, the properties read and write the VM object, not the computer row;
        /// assigning a new VM redirects all of them. UUID and PoolName have no setter.
        /// </summary>
        public string GuestFullName
        {
            get { return VM.GuestFullName; }
            set { VM.GuestFullName = value; }
        }

        public string UUID
        {
            get { return VM.UUID; }
        }

        public string VMLocation
        {
            get { return VM.VMLocation; }
            set { VM.VMLocation = value; }
        }

        public string PoolName
        {
            get { return VM.PoolName; }
        }

        public long? VMTotalMemory
        {
            get { return VM.VMTotalMemory; }
            set { VM.VMTotalMemory = value; }
        }

        public long? VMMemoryUsage
        {
            get { return VM.VMMemoryUsage; }
            set { VM.VMMemoryUsage = value; }
        }

        public int? VMCPUUsage
        {
            get { return VM.VMCPUUsage; }
            set { VM.VMCPUUsage = value; }
        }

        /// <summary>
        /// AffinityEnabled is stored separately from CPUAffinity and CoreAffinity; setting one does
        /// not change the others.
        /// </summary>
        public bool? AffinityEnabled
        {
            get { return VM.AffinityEnabled; }
            set { VM.AffinityEnabled = value; }
        }

        public string CPUAffinity
        {
            get { return VM.CPUAffinity; }
            set { VM.CPUAffinity = value; }
        }

        public string CoreAffinity
        {
            get { return VM.CoreAffinity; }
            set { VM.CoreAffinity = value; }
        }

        public string PartitionID
        {
            get { return VM.PartitionID; }
            set { VM.PartitionID = value; }
        }

        public int? PartitionNumber
        {
            get { return VM.PartitionNumber; }
            set { VM.PartitionNumber = value; }
        }

        /// <summary>
        /// Maps each name to itself, or returns null when the list is empty; for example, names
        /// Rack and Floor give {Rack: Rack, Floor: Floor}. Two properties with the same name make
        /// ToDictionary throw ArgumentException.
        /// </summary>
        public override IDictionary<string, string> GetCustomProperties()
        {
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        /// <summary>
        /// Matches the name with case-sensitive equality and takes the first property found, then
        /// the first stored value with its type-property ID. For example, Rack with ID 7 and a
        /// value row for ID 7 holding B12 yields B12. Returns null when either match fails. Values
        /// added to ComplianceComputerPropertyValueCollection are not seen here.
        /// </summary>
        public override object GetPropertyValue(string propertyName)
        {
            ComplianceComputerTypeProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            // Values are not filtered by computer, so if the caller passed in a value from another
            // computer with the same type-property ID, it would be returned.
            ComplianceComputerPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.ComplianceComputerTypePropertyID == property.ComplianceComputerTypePropertyID);
            return value == null ? null : value.PropertyValue;
        }
    }
}
