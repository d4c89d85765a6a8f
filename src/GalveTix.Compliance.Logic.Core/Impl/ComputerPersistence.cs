/*
 * Loads computers into property adapters for editing, writes edited adapters back as create or
 * update, and deletes computers together with their virtual machine, cloud, host and custom value
 * rows. Reads and writes go through one XPO session from the database layer, which the history
 * writer shares. An edit works on a copy of the stored computer. Save compares that copy with the
 * stored row column by column using the string indexer, then records a single "Created" entry for
 * a new computer or one "Updated" entry per changed column. After the computer row is saved, its
 * virtual machine row and custom values are saved in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads, saves and deletes computers with their virtual machine, cloud and custom property values, and records their history.
    /// </summary>
    public class ComputerPersistence
    {
        /// <summary>
        /// These columns, together with the Defaults names, are the ones Save compares, copies and
        /// records. Columns not listed here are not written by that loop.
        /// </summary>
        private static readonly string[] s_Properties =
        {
            "ComputerName", "DomainName", "ComplianceComputerTypeID", "ComplianceComputerStatusID", "CloudServiceProviderIDNullable",
            "LocationIDNullable", "BusinessUnitIDNullable", "CostCenterIDNullable", "CategoryIDNullable", "AssignedUserIDNullable",
            "ManufacturerNullable", "IPAddressNullable", "MACAddressNullable", "SerialNoNullable", "HostIdentifyingNumberNullable",
            "ModelNo", "NumberOfProcessors", "NumberOfCores", "NumberOfLogicalProcessors", "PartialNumberOfProcessors", "ProcessorType",
            "MaxClockSpeed", "NumberOfSockets", "AssignedChassisTypeIDNullable", "OperatingSystem", "ServicePack", "InventoryDate",
            "TotalMemory", "TotalDiskSpace", "NumberOfHardDrives", "NumberOfDisplayAdapters", "NumberOfNetworkCards",
            "ComplianceComputerRoleIDNullable", "AssetComplianceStatusIDNullable", "HostID", "FirmwareSerialNumber", "MachineID",
            "IMEI", "EmailAddress", "PhoneNo"
        };

        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public ComputerPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "ComplianceComputer");
        }

        /// <summary>
        /// The properties of the computer, or those of a new computer where the ID is 0.
        /// </summary>
        public ComputerPropertyAdapter GetPropertyAdapter(int computerID)
        {
            // With no type given, a new computer gets the plain computer type.
            return GetPropertyAdapter(computerID, (int)ComplianceComputerTypeEnum.COMPUTER);
        }

        /// <summary>
        /// The properties of the computer, or those of a new computer of the type where the ID is 0.
        /// </summary>
        public ComputerPropertyAdapter GetPropertyAdapter(int computerID, int computerTypeID)
        {
            // A new computer is active and manually inventoried. An existing ID must be found, or
            // GetComputer throws ArgumentException.
            ComplianceComputer computer = computerID == 0
                ? new ComplianceComputer { ComplianceComputerTypeID = computerTypeID, ComplianceComputerStatusID = (int)ComplianceComputerStatusEnum.Active, ComplianceComputerInventorySourceTypeID = (int)ComplianceComputerInventorySourceTypeEnum.Manual }
                : Copy(GetComputer(computerID));
            return Adapter(computer);
        }

        /// <summary>
        /// The properties of the computer, for a change where the access is write.
        /// </summary>
        public ComputerPropertyAdapter GetPropertyAdapter(int computerID, AccessRights access)
        {
            ComputerPropertyAdapter adapter = GetPropertyAdapter(computerID);
            // Only Write access makes the adapter writable; every other value gives read-only.
            adapter.AccessAllowed = access == AccessRights.Write ? PropertyAdapterAccess.Write : PropertyAdapterAccess.ReadOnly;
            return adapter;
        }

        /// <summary>
        /// The properties of each of the computers, handed one by one to the action; answers the adapter of the first.
        /// </summary>
        public ComputerPropertyAdapter GetPropertyAdapterMultiEdit(Action<ComputerPropertyAdapter> each, int computerID, int[] computerIDs)
        {
            // IsMultiEdit is set before the action runs, so the action sees each adapter as part
            // of a multi-edit. An empty array returns null.
            ComputerPropertyAdapter first = null;
            foreach (int id in computerIDs)
            {
                ComputerPropertyAdapter adapter = GetPropertyAdapter(id);
                adapter.IsMultiEdit = true;
                each(adapter);
                first = first ?? adapter;
            }
            return first;
        }

        /// <summary>
        /// Creates the computer where the adapter's ID is 0, else updates it with its virtual machine and custom property values.
        /// </summary>
        /// <returns>The computer's ID.</returns>
        public int Save(ref ComputerPropertyAdapter adapter, int[] computerIDs)
        {
            bool isNew = adapter.ComplianceComputerID == 0;
            ComplianceComputer stored = isNew ? new ComplianceComputer() : GetComputer(adapter.ComplianceComputerID);
            ComplianceComputer computer = adapter.ComplianceComputer;
            var changes = new List<KeyValuePair<string, object[]>>();
            // The compare covers s_Properties plus their default twins. For example, both
            // "NumberOfCores" and "NumberOfCoresDefault" are compared, and each changed one is
            // recorded separately.
            foreach (string property in s_Properties.Concat(Defaults()))
            {
                object oldValue = stored[property];
                object newValue = computer[property];
                if (!Equals(oldValue, newValue))
                {
                    changes.Add(new KeyValuePair<string, object[]>(property, new[] { oldValue, newValue }));
                    stored[property] = newValue;
                }
            }
            if (isNew)
            {
                // The inventory source is not in s_Properties, so it is taken from the edit only
                // when the computer is created; an update never changes it.
                stored.ComplianceComputerInventorySourceTypeID = computer.ComplianceComputerInventorySourceTypeID;
                stored.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                stored.CreationDate = DateTime.Now;
            }
            // LocationID is derived from the location ID string after the compare, so it follows
            // the value just written. An empty or unknown ID gives null. Because it is not in
            // s_Properties, this change writes no history.
            GroupEx location = String.IsNullOrEmpty(stored.LocationIDNullable) ? null : m_DatabaseLayer.GroupEx.GetByID(stored.LocationIDNullable);
            stored.LocationID = location == null ? (int?)null : location.GroupID;
            stored.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            stored.UpdatedDate = DateTime.Now;
            m_Session.Save(stored);

            // The virtual machine row is saved after the computer because it takes the computer's
            // ID and name.
            SaveVirtualMachine(stored, adapter.VM);
            CustomPropertyValueRows.Save(m_Session, adapter.ComplianceComputerPropertyValueCollection, "ComplianceComputerID", stored.ComplianceComputerID, "ComplianceComputerTypePropertyID");

            if (isNew)
            {
                m_History.Write(stored.ComplianceComputerID, "Created");
            }
            // For a new computer this filter yields nothing, so only "Created" is recorded.
            foreach (var change in changes.Where(c => !isNew))
            {
                m_History.Write(stored.ComplianceComputerID, "Updated", change.Key, change.Value[0], change.Value[1]);
            }
            // The caller's adapter is rebuilt from a copy of the stored row, so it shows the
            // assigned ID and the saved values.
            adapter = Adapter(Copy(stored));
            return stored.ComplianceComputerID;
        }

        /// <summary>
        /// Updates each of the computers: the action takes the changes of the edit into each one's adapter before it is saved.
        /// </summary>
        /// <returns>The ID of the first computer.</returns>
        public int Save(Action<ComputerPropertyAdapter> each, ref ComputerPropertyAdapter adapter, int[] computerIDs)
        {
            // Each computer is loaded, marked multi-edit, edited by the action and saved on its
            // own. An empty array returns 0.
            int first = 0;
            foreach (int id in computerIDs)
            {
                ComputerPropertyAdapter single = GetPropertyAdapter(id);
                single.IsMultiEdit = true;
                each(single);
                int saved = Save(ref single, new[] { id });
                first = first == 0 ? saved : first;
            }
            return first;
        }

        /// <summary>
        /// Deletes the computers with their virtual machine, cloud and custom property rows.
        /// </summary>
        public void Delete(int[] computerIDs)
        {
            // IDs with no computer are skipped. The computer's custom values, its own virtual
            // machine row, its cloud instances and the host rows naming it are deleted. Guests
            // hosted on it lose their host ID and host name. The computer row is deleted last.
            foreach (int id in computerIDs)
            {
                ComplianceComputer computer = m_Session.GetObjectByKey<ComplianceComputer>(id);
                if (computer == null)
                {
                    continue;
                }
                foreach (object row in m_Session.Query<ComplianceComputerPropertyValue>().Where(v => v.ComplianceComputerID == id).Cast<object>()
                    .Concat(m_Session.Query<VirtualMachineInfo>().Where(v => v.ComplianceComputerID == id))
                    .Concat(m_Session.Query<CloudServiceInstance>().Where(i => i.ComplianceComputerIDNullable == id))
                    .Concat(m_Session.Query<VMHostProperty>().Where(h => h.HostComplianceComputerID == id)).ToList())
                {
                    m_Session.Delete(row);
                }
                foreach (VirtualMachineInfo guest in m_Session.Query<VirtualMachineInfo>().Where(v => v.HostComplianceComputerIDNullable == id).ToList())
                {
                    guest.HostComplianceComputerIDNullable = null;
                    guest.HostName = null;
                    m_Session.Save(guest);
                }
                m_Session.Delete(computer);
                m_History.Write(id, "Deleted");
            }
        }

        private static IEnumerable<string> Defaults()
        {
            // Appends "Default" to each name, so "ModelNo" becomes "ModelNoDefault".
            return new[] { "ModelNo", "NumberOfProcessors", "NumberOfCores", "NumberOfLogicalProcessors", "PartialNumberOfProcessors", "ProcessorType", "MaxClockSpeed", "NumberOfSockets" }
                .Select(p => p + "Default");
        }

        private ComplianceComputer GetComputer(int computerID)
        {
            ComplianceComputer computer = m_Session.GetObjectByKey<ComplianceComputer>(computerID);
            if (computer == null)
            {
                throw new ArgumentException("There is no computer with ID " + computerID + ".", "computerID");
            }
            return computer;
        }

        /// <summary>
        /// A working copy of the stored computer, which the edit changes before a save takes it.
        /// </summary>
        private static ComplianceComputer Copy(ComplianceComputer computer)
        {
            return RowCopy.Of(computer);
        }

        private ComputerPropertyAdapter Adapter(ComplianceComputer computer)
        {
            int id = computer.ComplianceComputerID;
            // Unlike assets, type properties here are filtered to the computer's own type. An ID
            // of 0 loads no custom values and no virtual machine row, and it gives a new cloud
            // instance.
            var adapter = new ComputerPropertyAdapter(
                computer,
                m_Session.Query<ComplianceComputerTypeProperty>().Where(p => p.ComplianceComputerTypeID == computer.ComplianceComputerTypeID).ToList(),
                m_Session.Query<ComplianceComputerPropertyValue>().Where(v => id != 0 && v.ComplianceComputerID == id).ToList());
            VirtualMachineInfo vm = m_Session.Query<VirtualMachineInfo>().FirstOrDefault(v => id != 0 && v.ComplianceComputerID == id);
            if (vm != null)
            {
                adapter.VM = vm;
                // The VM host stays null when the virtual machine row names no host.
                adapter.VMHost = vm.HostComplianceComputerIDNullable.HasValue ? m_Session.GetObjectByKey<ComplianceComputer>(vm.HostComplianceComputerIDNullable.Value) : null;
            }
            adapter.CloudServiceInstanceProperty = m_Session.Query<CloudServiceInstance>().FirstOrDefault(i => id != 0 && i.ComplianceComputerIDNullable == id) ?? new CloudServiceInstance();
            // The host property row is looked up by the computer's own ID, and a new one is used
            // when none is found.
            adapter.HostProperty = m_Session.GetObjectByKey<VMHostProperty>(id) ?? new VMHostProperty();
            adapter.Location = Group(computer.LocationIDNullable);
            adapter.Department = Group(computer.BusinessUnitIDNullable);
            adapter.CostCenter = Group(computer.CostCenterIDNullable);
            adapter.Category = Group(computer.CategoryIDNullable);
            adapter.AssignedUser = User(computer.AssignedUserIDNullable);
            adapter.CalculatedUser = User(computer.CalculatedUserIDNullable);
            adapter.LastLoggedOnUser = User(computer.LastLoggedOnUserIDNullable);
            adapter.LinkedAsset = computer.AssetID == 0 ? null : m_Session.GetObjectByKey<Asset>(computer.AssetID);
            adapter.ChassisType = computer.ChassisTypeIDNullable.HasValue ? m_Session.GetObjectByKey<ChassisType>(computer.ChassisTypeIDNullable.Value) : null;
            adapter.InventoryAgent = computer.InventorySource;
            adapter.InventoryAgentLocalized = computer.InventorySource;
            return adapter;
        }

        private GroupEx Group(string groupExID)
        {
            return (String.IsNullOrEmpty(groupExID) ? null : m_DatabaseLayer.GroupEx.GetByID(groupExID)) ?? new GroupEx(0);
        }

        private UserInfo User(int? userID)
        {
            if (!userID.HasValue)
            {
                return new UserInfo();
            }
            ComplianceUser user = m_Session.GetObjectByKey<ComplianceUser>(userID.Value);
            return new UserInfo(userID.Value) { UserName = user == null ? null : user.UserName, Domain = user == null ? null : user.Domain };
        }

        /// <summary>
        /// Stores the virtual machine row of a computer that is a virtual machine, or whose edit gave virtual machine properties.
        /// </summary>
        private void SaveVirtualMachine(ComplianceComputer computer, VirtualMachineInfo vm)
        {
            // Checks whether the adapter's virtual machine object is itself one of the session's
            // rows, by reference and not by value.
            bool stored = m_Session.Query<VirtualMachineInfo>().Any(v => ReferenceEquals(v, vm));
            // Nothing is written for a computer whose virtual machine object is not stored, that
            // is not of the VM type, and that names no host.
            if (!stored && computer.ComplianceComputerTypeID != (int)ComplianceComputerTypeEnum.VM && vm.HostComplianceComputerIDNullable == null)
            {
                return;
            }
            // When the object is not stored, any existing row keyed by this computer's ID is
            // deleted, so the adapter's object replaces it.
            VirtualMachineInfo row = stored ? vm : m_Session.GetObjectByKey<VirtualMachineInfo>(computer.ComplianceComputerID);
            if (row != null && !ReferenceEquals(row, vm))
            {
                m_Session.Delete(row);
            }
            vm.ComplianceComputerID = computer.ComplianceComputerID;
            vm.ComputerName = computer.ComputerName;
            if (vm.HostComplianceComputerIDNullable.HasValue)
            {
                ComplianceComputer host = m_Session.GetObjectByKey<ComplianceComputer>(vm.HostComplianceComputerIDNullable.Value);
                // The host name is refreshed from the host computer's name; if the host is not
                // found, the old name is kept.
                vm.HostName = host == null ? vm.HostName : host.ComputerName;
            }
            m_Session.Save(vm);
        }
    }
}
