// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of computers and
// virtual machines, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterComputers()
        {
            XpoSession.RegisterView(session => HistoryRows<ComputerHistoryListModel>(session, h => h.ObjectType == "ComplianceComputer", (row, h) =>
            {
                row.ComplianceComputerID = h.ObjectID;
                row.ComplianceHistoryTypeID = h.ComplianceHistoryTypeID;
                row.SoftwareTitleID = h.SoftwareTitleID;
                row.SoftwareLicenseID = h.SoftwareLicenseID;
            }));
            // The triggers of the installations and of the licences' links to computers write them to the computer's history.
            XpoSession.RegisterInsert<InstalledSoftware>((session, i) => WriteComputerHistory(session, i.ComplianceComputerID, "Created", ComplianceHistoryType.CompInstallationHistoryTypeInstall, i.SoftwareTitleID, null));
            XpoSession.RegisterDelete<InstalledSoftware>((session, i) => WriteComputerHistory(session, i.ComplianceComputerID, "Deleted", ComplianceHistoryType.CompInstallationHistoryTypeUninstall, i.SoftwareTitleID, null));
            XpoSession.RegisterInsert<SoftwareLicenseAllocation>((session, a) => WriteComputerHistory(session, a.ComplianceComputerIDNullable, "Created", ComplianceHistoryType.CompLinkHistoryFlagLink, null, a.SoftwareLicenseID));
            XpoSession.RegisterDelete<SoftwareLicenseAllocation>((session, a) => WriteComputerHistory(session, a.ComplianceComputerIDNullable, "Deleted", ComplianceHistoryType.CompLinkHistoryFlagUnlink, null, a.SoftwareLicenseID));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Select(c => new FNMPComplianceComputerLicense
            {
                ComplianceComputerID = c.ComplianceComputerID,
                IsActive = c.ComplianceComputerStatusID == (int)ComplianceComputerStatus.Active,
                IsServer = c.OperatingSystem != null && c.OperatingSystem.IndexOf("server", StringComparison.OrdinalIgnoreCase) >= 0
            }));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().Select(c => new VmPropertiesSearchModel
            {
                ComplianceComputerID = c.ComplianceComputerID,
                Name = c.ComputerName,
                ComplianceComputerTypeID = c.ComplianceComputerTypeID
            }));
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().ToList().Select(c => new VirtualMachinesSearchModel
            {
                ComplianceComputerID = c.ComplianceComputerID,
                Name = c.ComputerName,
                ComplianceComputerTypeID = c.ComplianceComputerTypeID,
                HostName = session.Query<VirtualMachineInfo>().Where(v => v.ComplianceComputerID == c.ComplianceComputerID).Select(v => v.HostName).FirstOrDefault()
            }));
            XpoSession.RegisterProcedure("dbo.ProcessAlertsForComplianceComputers", (session, args) => ProcessComputerAlerts(session, Convert.ToString(args[0])));
            // dbo.Grid_ComputersListModel: the computers that are neither archived nor deleted; _Active and
            // _Archived: the computers of that status.
            XpoSession.RegisterView(session => ComputerList(session, s => s != ComplianceComputerStatus.Archived && s != ComplianceComputerStatus.Deleted));
            XpoSession.RegisterTableFunction("dbo.Grid_ComputersListModel_Active", (session, args) => ComputerList(session, s => s == ComplianceComputerStatus.Active));
            XpoSession.RegisterTableFunction("dbo.Grid_ComputersListModel_Archived", (session, args) => ComputerList(session, s => s == ComplianceComputerStatus.Archived));
            XpoSession.RegisterView(session => ComputerSearch<ComputerSearchModel>(session, s => s != ComplianceComputerStatus.Archived && s != ComplianceComputerStatus.Deleted));
            XpoSession.RegisterView(session => ComputerSearch<ComputerSearchModelIncludeAllComplianceComputerStatus>(session, s => s != ComplianceComputerStatus.Deleted));
            // dbo.RemoteDevices: the computers from which virtual desktops or applications were accessed.
            XpoSession.RegisterView(session => session.Query<VDICatalog>().ToList().GroupBy(v => v.ComplianceComputerID)
                .Select(g => new { Computer = session.GetObjectByKey<ComplianceComputer>(g.Key), Count = g.Count() })
                .Where(r => r.Computer != null)
                .Select(r => new RemoteDeviceModel
                {
                    ComplianceComputerID = r.Computer.ComplianceComputerID,
                    ComputerName = r.Computer.ComputerName,
                    DomainName = r.Computer.DomainName,
                    OperatingSystem = r.Computer.OperatingSystem,
                    AccessedCatalogCount = r.Count
                }));
            // dbo.VirtualDevices: the virtual machines, with their hosts.
            XpoSession.RegisterView(session => session.Query<ComplianceComputer>().ToList()
                .Where(c => c.ComplianceComputerTypeID == ComplianceComputerType.VirtualMachine && c.ComplianceComputerStatusID != (int)ComplianceComputerStatus.Deleted)
                .Select(c => new { Computer = c, VM = session.GetObjectByKey<VirtualMachineInfo>(c.ComplianceComputerID) })
                .Select(r => new VirtualDesktopModel
                {
                    ComplianceComputerID = r.Computer.ComplianceComputerID,
                    ComputerName = r.Computer.ComputerName,
                    DomainName = r.Computer.DomainName,
                    OperatingSystem = r.Computer.OperatingSystem,
                    HostComplianceComputerID = r.VM == null ? null : r.VM.HostComplianceComputerIDNullable,
                    HostName = r.VM == null ? null : r.VM.HostName,
                    StatusID = r.Computer.ComplianceComputerStatusID
                }));
            // dbo.LinkedAssetsListModel: the assets, with whether their type is managed.
            XpoSession.RegisterView(session => session.Query<Asset>().ToList().Select(a =>
            {
                AssetType type = session.GetObjectByKey<AssetType>(a.AssetTypeID);
                return new LinkedAssetsListModel { AssetID = a.AssetID, ShortDescription = a.ShortDescription, ManagedType = type != null && type.ManagedType };
            }));
            // dbo.VmwareInstallationsListModel: the installations of VMware ESX or vCenter Server.
            XpoSession.RegisterView(session => session.Query<InstalledSoftware>().ToList()
                .Select(i => new { Installation = i, Title = session.GetObjectByKey<SoftwareTitle>(i.SoftwareTitleID), Computer = session.GetObjectByKey<ComplianceComputer>(i.ComplianceComputerID) })
                .Where(r => r.Title != null && r.Computer != null && IsVmwareServer(r.Title.FullName))
                .Select(r => new VmwareInstallationsListModel
                {
                    ComplianceComputerID = r.Computer.ComplianceComputerID,
                    ComputerName = r.Computer.ComputerName,
                    SoftwareTitleID = r.Title.SoftwareTitleID,
                    ApplicationName = r.Title.FullName
                }));
            // dbo.CloudServiceInstanceListModel: the cloud service instances, with their computers and providers.
            XpoSession.RegisterView(session => session.Query<CloudServiceInstance>().ToList().Select(i =>
            {
                ComplianceComputer computer = i.ComplianceComputerIDNullable.HasValue ? session.GetObjectByKey<ComplianceComputer>(i.ComplianceComputerIDNullable.Value) : null;
                CloudServiceProvider provider = session.GetObjectByKey<CloudServiceProvider>(i.CloudServiceProviderID);
                return new CloudServiceInstanceListModel
                {
                    CloudServiceInstanceID = i.CloudServiceInstanceID,
                    InstanceCloudID = i.InstanceCloudID,
                    ComplianceComputerID = i.ComplianceComputerIDNullable,
                    ComputerName = computer == null ? null : computer.ComputerName,
                    CloudServiceProviderID = i.CloudServiceProviderID,
                    ServiceProvider = provider == null ? null : provider.Name
                };
            }));
        }

        /// <summary>
        /// Writes what happened to an application or licence of the computer (none where the row is not a computer's)
        /// to the computer's history, by the operator of the connection's context.
        /// </summary>
        private static void WriteComputerHistory(XpoSession session, int? computerID, string action, ComplianceHistoryType type, int? softwareTitleID, int? softwareLicenseID)
        {
            if (computerID.HasValue)
            {
                session.Save(new ComplianceHistory
                {
                    ObjectType = "ComplianceComputer",
                    ObjectID = computerID.Value,
                    Action = action,
                    ComplianceHistoryTypeID = (int)type,
                    SoftwareTitleID = softwareTitleID,
                    SoftwareLicenseID = softwareLicenseID,
                    HistoryDate = DateTime.Now,
                    OperatorLogin = ComplianceIdentity.UserName
                });
            }
        }

        /// <summary>
        /// Whether the application is VMware ESX (ESXi) or VMware vCenter Server.
        /// </summary>
        private static bool IsVmwareServer(string name)
        {
            return name != null && name.StartsWith("VMware", StringComparison.OrdinalIgnoreCase)
                && (name.IndexOf("ESX", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("vCenter", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The computers of the statuses, as the computer lists show them: the computer's type and status,
        /// its linked asset and the asset's status, and the number of its alerts that are not ignored.
        /// </summary>
        private static IEnumerable<ComputerListModel> ComputerList(XpoSession session, Func<ComplianceComputerStatus, bool> status)
        {
            var alerts = session.Query<Alert>().Where(a => !a.Ignored && a.ComplianceComputerIDNullable.HasValue).ToList()
                .GroupBy(a => a.ComplianceComputerIDNullable.Value).ToDictionary(g => g.Key, g => g.Count());
            return session.Query<ComplianceComputer>().ToList()
                .Where(c => status((ComplianceComputerStatus)c.ComplianceComputerStatusID))
                .Select(c =>
                {
                    ComplianceComputerType type = session.GetObjectByKey<ComplianceComputerType>(c.ComplianceComputerTypeID);
                    Asset asset = c.AssetID == 0 ? null : session.GetObjectByKey<Asset>(c.AssetID);
                    int count;
                    return new ComputerListModel
                    {
                        ComplianceComputerID = c.ComplianceComputerID,
                        ComputerName = c.ComputerName,
                        DomainName = c.DomainName,
                        ComplianceComputerTypeID = c.ComplianceComputerTypeID,
                        ComputerType = type == null ? null : type.DefaultValue,
                        StatusID = c.ComplianceComputerStatusID,
                        Status = ((ComplianceComputerStatus)c.ComplianceComputerStatusID).ToString(),
                        AssetID = asset == null ? (int?)null : asset.AssetID,
                        AssetStatusID = asset == null ? null : asset.AssetStatusID,
                        NotificationCount = alerts.TryGetValue(c.ComplianceComputerID, out count) ? count : 0,
                        OperatingSystem = c.OperatingSystem,
                        SerialNo = c.SerialNoNullable,
                        Manufacturer = c.ManufacturerNullable,
                        ModelNo = c.ModelNo,
                        InventoryDate = c.InventoryDate,
                        InventorySource = c.InventorySource,
                        CloudServiceProviderID = c.CloudServiceProviderIDNullable
                    };
                })
                .ToList();
        }

        /// <summary>
        /// The computers of the statuses, as the computer search reads them; a column that the computer
        /// has no value for holds the empty text.
        /// </summary>
        private static IEnumerable<T> ComputerSearch<T>(XpoSession session, Func<ComplianceComputerStatus, bool> status)
            where T : ComputerSearchModelBase, new()
        {
            Func<string, string> path = id => String.IsNullOrEmpty(id) ? String.Empty
                : session.Query<GroupEx>().Where(g => g.GroupExID == id).Select(g => g.Path).FirstOrDefault() ?? String.Empty;
            Func<int?, string> user = id => id == null ? String.Empty
                : session.Query<ComplianceUser>().Where(u => u.ComplianceUserID == id).Select(u => u.UserName).FirstOrDefault() ?? String.Empty;
            return session.Query<ComplianceComputer>().ToList()
                .Where(c => status((ComplianceComputerStatus)c.ComplianceComputerStatusID))
                .Select(c =>
                {
                    CloudServiceProvider provider = c.CloudServiceProviderIDNullable == null ? null : session.GetObjectByKey<CloudServiceProvider>(c.CloudServiceProviderIDNullable.Value);
                    return new T
                    {
                        ComplianceComputerID = c.ComplianceComputerID,
                        ComputerName = c.ComputerName ?? String.Empty,
                        DomainName = c.DomainName ?? String.Empty,
                        OperatingSystem = c.OperatingSystem ?? String.Empty,
                        SerialNo = c.SerialNoNullable ?? String.Empty,
                        Manufacturer = c.ManufacturerNullable ?? String.Empty,
                        AssignedUser = user(c.AssignedUserIDNullable),
                        CalculatedUser = user(c.CalculatedUserIDNullable),
                        ModelNo = c.ModelNo ?? String.Empty,
                        LocationPath = path(c.LocationIDNullable),
                        BusinessUnitPath = path(c.BusinessUnitIDNullable),
                        CostCenterPath = path(c.CostCenterIDNullable),
                        ServiceProvider = provider == null ? String.Empty : provider.Name ?? String.Empty,
                        ComplianceComputerStatusID = c.ComplianceComputerStatusID
                    };
                })
                .ToList();
        }

        /// <summary>
        /// dbo.ProcessAlertsForComplianceComputers: the alerts of the listed computers that no longer exist are dropped.
        /// </summary>
        private static object ProcessComputerAlerts(XpoSession session, string computerIDs)
        {
            int[] ids = IDsOf(computerIDs);
            var gone = ids.Where(id => session.GetObjectByKey<ComplianceComputer>(id) == null).ToList();
            foreach (Alert alert in session.Query<Alert>().Where(a => a.ComplianceComputerIDNullable.HasValue && gone.Contains(a.ComplianceComputerIDNullable.Value)).ToList())
            {
                session.Delete(alert);
            }
            return null;
        }
    }
}
