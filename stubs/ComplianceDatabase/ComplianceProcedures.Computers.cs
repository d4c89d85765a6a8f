// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of computers and virtual machines, each computing
// its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.VirtualMachineUpdateHostForAll: the virtual machines get the host (none where it is null), assigned by hand.
        /// </summary>
        public void VirtualMachineUpdateHostForAll(int[] virtualMachineIDs, int? hostComplianceComputerID, string createdBy, string updatedBy, DateTime updated)
        {
            XpoSession session = m_Layer.GetXpoSession();
            ComplianceComputer host = hostComplianceComputerID.HasValue ? session.GetObjectByKey<ComplianceComputer>(hostComplianceComputerID.Value) : null;
            foreach (int id in virtualMachineIDs)
            {
                ComplianceComputer computer = session.GetObjectByKey<ComplianceComputer>(id);
                if (computer == null)
                {
                    continue;
                }
                VirtualMachineInfo vm = session.GetObjectByKey<VirtualMachineInfo>(id) ?? new VirtualMachineInfo { ComplianceComputerID = id };
                vm.ComputerName = computer.ComputerName;
                vm.HostComplianceComputerIDNullable = host == null ? (int?)null : host.ComplianceComputerID;
                vm.HostName = host == null ? null : host.ComputerName;
                vm.IsHostAssignedManually = host != null;
                session.Save(vm);
                computer.UpdatedUser = updatedBy;
                computer.UpdatedDate = updated;
            }
        }

        /// <summary>
        /// dbo.RemoveCloudServiceInstancesByComplianceComputerIDs
        /// </summary>
        public void RemoveCloudServiceInstancesByComplianceComputerIDs(int[] complianceComputerIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (CloudServiceInstance instance in session.Query<CloudServiceInstance>().Where(i => i.ComplianceComputerIDNullable.HasValue && complianceComputerIDs.Contains(i.ComplianceComputerIDNullable.Value)).ToList())
            {
                session.Delete(instance);
            }
        }

        /// <summary>
        /// dbo.RemoveCloudServiceHostDataByComplianceComputerIDs
        /// </summary>
        public void RemoveCloudServiceHostDataByComplianceComputerIDs(int[] complianceComputerIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (VMHostProperty host in session.Query<VMHostProperty>().Where(h => complianceComputerIDs.Contains(h.HostComplianceComputerID)).ToList())
            {
                session.Delete(host);
            }
        }

        /// <summary>
        /// dbo.VirtualMachineInfoGetAllByManyComputerID
        /// </summary>
        public Dictionary<int, VirtualMachineInfo> VirtualMachineInfoGetAllByManyComputerID(int[] complianceComputerIDs)
        {
            return m_Layer.GetXpoSession().Query<VirtualMachineInfo>().Where(v => complianceComputerIDs.Contains(v.ComplianceComputerID)).ToDictionary(v => v.ComplianceComputerID);
        }

        /// <summary>
        /// dbo.StoreCloudServiceInstance: stores the instance, in place of the computer's earlier instance row.
        /// </summary>
        public void StoreCloudServiceInstance(CloudServiceInstance instance)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (CloudServiceInstance other in session.Query<CloudServiceInstance>().Where(i => !ReferenceEquals(i, instance) && i.ComplianceComputerIDNullable == instance.ComplianceComputerIDNullable).ToList())
            {
                session.Delete(other);
            }
            session.Save(instance);
        }

        /// <summary>
        /// dbo.StoreCloudServiceHostInstance: stores the host's cloud properties, in place of its earlier ones.
        /// </summary>
        public void StoreCloudServiceHostInstance(VMHostProperty host)
        {
            XpoSession session = m_Layer.GetXpoSession();
            VMHostProperty stored = session.GetObjectByKey<VMHostProperty>(host.HostComplianceComputerID);
            if (stored != null && !ReferenceEquals(stored, host))
            {
                session.Delete(stored);
            }
            session.Save(host);
        }

        /// <summary>
        /// dbo.ComputerGetActiveCount: the active computers.
        /// </summary>
        public int ComputerGetActiveCount()
        {
            return m_Layer.GetXpoSession().Query<ComplianceComputer>().Count(c => c.ComplianceComputerStatusID == (int)ComplianceComputerStatus.Active);
        }

        /// <summary>
        /// dbo.ServerGetActiveCount: the active computers that run a server operating system.
        /// </summary>
        public int ServerGetActiveCount()
        {
            return m_Layer.GetXpoSession().Query<ComplianceComputer>().ToList()
                .Count(c => c.ComplianceComputerStatusID == (int)ComplianceComputerStatus.Active && IsServerOperatingSystemProcedure(c.OperatingSystem));
        }

        /// <summary>
        /// dbo.IsServerOperatingSystem: whether the operating system's name names a server edition.
        /// </summary>
        public bool IsServerOperatingSystemProcedure(string operatingSystem)
        {
            return operatingSystem != null && operatingSystem.IndexOf("server", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// dbo.GetVirtualMachineInfoCollectionByHostComputerId: the virtual machines of the host.
        /// </summary>
        public VirtualMachineInfoCollection GetVirtualMachineInfoCollectionByHostComputerId(int hostComplianceComputerID)
        {
            var vms = new VirtualMachineInfoCollection();
            vms.AddRange(m_Layer.GetXpoSession().Query<VirtualMachineInfo>().Where(v => v.HostComplianceComputerIDNullable == hostComplianceComputerID).OrderBy(v => v.ComputerName));
            return vms;
        }

        /// <summary>
        /// dbo.GetAlertsByComputerIDs
        /// </summary>
        public AlertInfoCollection GetAlertsByComputerIDs(int[] complianceComputerIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.ComplianceComputerIDNullable, complianceComputerIDs);
        }

        /// <summary>
        /// dbo.ComplianceComputerChangeComputerTypeByComputerIDList
        /// </summary>
        public void ComplianceComputerChangeComputerTypeByComputerIDList(int[] complianceComputerIDs, int complianceComputerTypeID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (ComplianceComputer computer in session.Query<ComplianceComputer>().Where(c => complianceComputerIDs.Contains(c.ComplianceComputerID)).ToList())
            {
                computer.ComplianceComputerTypeID = complianceComputerTypeID;
            }
        }

        /// <summary>
        /// dbo.AccessedVDICatalogsGetByComplianceComputerID: the virtual desktop catalogs that the computer accessed.
        /// </summary>
        public VDICatalogCollection AccessedVDICatalogsGetByComplianceComputerID(int complianceComputerID)
        {
            var catalogs = new VDICatalogCollection();
            catalogs.AddRange(m_Layer.GetXpoSession().Query<VDICatalog>().Where(c => c.ComplianceComputerID == complianceComputerID).OrderBy(c => c.CatalogName));
            return catalogs;
        }
    }
}
