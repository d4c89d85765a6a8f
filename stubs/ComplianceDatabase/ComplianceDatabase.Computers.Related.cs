// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the table functions of a computer's related lists (applications, applications
// in its containers, containers, the containers started from an image, installer, file and WMI evidence,
// licences, virtual machines) and the procedure that allocates a licence to a computer, each computing its
// answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Computers;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterComputerRelations()
        {
            // The applications installed on the computer (argument 0), and those installed in the containers that it hosts.
            XpoSession.RegisterTableFunction("dbo.GetInstalledApplicationByComputerId", (session, args) =>
            {
                int id = ComputerID(args);
                List<InstalledSoftware> installations = session.Query<InstalledSoftware>().Where(i => i.ComplianceComputerID == id).ToList();
                return ApplicationsWith(session, installations.Select(i => i.SoftwareTitleID)).Select(t => new ComputerApplicationsListModel
                {
                    ComputerApplicationsListModelKey = id + "/" + t.Title.SoftwareTitleID,
                    ComplianceComputerID = id,
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher,
                    InstallDate = installations.Where(i => i.SoftwareTitleID == t.Title.SoftwareTitleID).Min(i => i.InstallDate)
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.GetInstalledContainerApplicationsByComputerId", (session, args) =>
            {
                int id = ComputerID(args);
                return Installations(session, true).Where(i => i.Computer.HostComplianceComputerIDNullable == id).SelectMany(i =>
                    ApplicationsWith(session, new[] { i.Installation.SoftwareTitleID }).Select(t => new ComputerContainerApplicationsListModel
                    {
                        ComputerContainerApplicationsListModelKey = i.Computer.ComplianceComputerID + "/" + t.Title.SoftwareTitleID,
                        ComplianceComputerID = id,
                        ContainerComplianceComputerID = i.Computer.ComplianceComputerID,
                        ContainerName = i.Computer.ComputerName,
                        SoftwareTitleID = t.Title.SoftwareTitleID,
                        FullName = t.Title.FullName,
                        Publisher = t.Publisher
                    })).ToList();
            });

            // The containers that the computer hosts.
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerContainersListModelByComputer", (session, args) =>
            {
                int id = ComputerID(args);
                return session.Query<ComplianceComputer>().Where(c => c.HostComplianceComputerIDNullable == id).OrderBy(c => c.ComputerName).Select(c => new ComputerContainersListModel
                {
                    ComplianceComputerID = c.ComplianceComputerID,
                    HostComplianceComputerID = id,
                    ContainerName = c.ComputerName,
                    OperatingSystem = c.OperatingSystem,
                    ComplianceComputerStatusID = c.ComplianceComputerStatusID
                }).ToList();
            });

            // The containers started from the image (argument 0), with the computers that host them.
            XpoSession.RegisterTableFunction("dbo.Grid_ImageComputerContainersListModelByComputer", (session, args) =>
            {
                int id = ComputerID(args);
                HashSet<int> ids = new HashSet<int>(session.Query<ComplianceComputerContainer>().Where(c => c.ImageComplianceComputerID == id).Select(c => c.ContainerComplianceComputerID));
                Dictionary<int, string> names = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID, c => c.ComputerName);
                return session.Query<ComplianceComputer>().Where(c => ids.Contains(c.ComplianceComputerID)).OrderBy(c => c.ComputerName).ToList().Select(c => new ComputerImageContainersListModel
                {
                    ComplianceComputerID = c.ComplianceComputerID,
                    ImageComplianceComputerID = id,
                    ContainerName = c.ComputerName,
                    HostComplianceComputerID = c.HostComplianceComputerIDNullable,
                    HostName = c.HostComplianceComputerIDNullable.HasValue && names.ContainsKey(c.HostComplianceComputerIDNullable.Value) ? names[c.HostComplianceComputerIDNullable.Value] : null
                }).ToList();
            });

            // The evidence found on the computer, with the unsaved changes of the edit (argument 1) applied.
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerInstallerEvidenceListModelByComputer", (session, args) =>
            {
                var changes = (ListChanges<int, ComputerInstallerEvidenceChangesModel>)args[1];
                HashSet<int> ids = WithChanges(session.Query<InstalledInstallerEvidence>().Where(e => e.ComplianceComputerID == ComputerID(args)).Select(e => e.InstallerEvidenceID),
                    changes.Added.Select(c => c.InstallerEvidenceID), changes.Removed.Select(c => c.InstallerEvidenceID));
                return session.Query<InstallerEvidence>().Where(e => ids.Contains(e.InstallerEvidenceID)).OrderBy(e => e.DisplayName).Select(e => new ComputerEvidenceInstallerListModel
                {
                    InstallerEvidenceID = e.InstallerEvidenceID,
                    DisplayName = e.DisplayName,
                    Version = e.Version,
                    Publisher = e.Publisher
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerFileEvidenceListModelByComputer", (session, args) =>
            {
                var changes = (ListChanges<int, ComputerFileEvidenceChangesModel>)args[1];
                HashSet<int> ids = WithChanges(session.Query<InstalledFileEvidence>().Where(e => e.ComplianceComputerID == ComputerID(args)).Select(e => e.FileEvidenceID),
                    changes.Added.Select(c => c.FileEvidenceID), changes.Removed.Select(c => c.FileEvidenceID));
                return session.Query<FileEvidence>().Where(e => ids.Contains(e.FileEvidenceID)).OrderBy(e => e.FileName).Select(e => new ComputerEvidenceFileListModel
                {
                    FileEvidenceID = e.FileEvidenceID,
                    FileName = e.FileName,
                    FileVersion = e.FileVersion
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerWMIEvidenceListModelByComputer", (session, args) =>
            {
                var changes = (ListChanges<int, ComputerWMIEvidenceChangesModel>)args[1];
                HashSet<int> ids = WithChanges(session.Query<InstalledWMIEvidence>().Where(e => e.ComplianceComputerID == ComputerID(args)).Select(e => e.WMIEvidenceID),
                    changes.Added.Select(c => c.WMIEvidenceID), changes.Removed.Select(c => c.WMIEvidenceID));
                return session.Query<WMIEvidence>().Where(e => ids.Contains(e.WMIEvidenceID)).OrderBy(e => e.DisplayName).Select(e => new ComputerEvidenceWMIListModel
                {
                    WMIEvidenceID = e.WMIEvidenceID,
                    DisplayName = e.DisplayName,
                    Version = e.Version
                }).ToList();
            });

            // The licences allocated to the computer, with the unsaved changes of the edit (argument 1) applied.
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseListModelByComputerID", (session, args) =>
                ComputerLicenses(session, ComputerID(args), (ListChanges<string, ComputerLicensesConsumptionModel>)args[1]));

            // The virtual machines on the host (argument 0), with the ones that the edit (argument 1) adds and without the ones it removes.
            XpoSession.RegisterTableFunction("dbo.Grid_VirtualMachinesListByHostComputerID", (session, args) =>
            {
                int id = ComputerID(args);
                var changes = (ListChanges<int>)args[1];
                HashSet<int> ids = WithChanges(session.Query<VirtualMachineInfo>().Where(v => v.HostComplianceComputerIDNullable == id).Select(v => v.ComplianceComputerID), changes);
                Dictionary<int, VirtualMachineInfo> vms = session.Query<VirtualMachineInfo>().ToDictionary(v => v.ComplianceComputerID);
                string hostName = session.Query<ComplianceComputer>().Where(c => c.ComplianceComputerID == id).Select(c => c.ComputerName).FirstOrDefault();
                return session.Query<ComplianceComputer>().Where(c => ids.Contains(c.ComplianceComputerID)).OrderBy(c => c.ComputerName).ToList().Select(c =>
                {
                    VirtualMachineInfo vm = vms.ContainsKey(c.ComplianceComputerID) ? vms[c.ComplianceComputerID] : null;
                    return new VirtualMachinesListModel
                    {
                        ComplianceComputerID = c.ComplianceComputerID,
                        ComputerName = c.ComputerName,
                        FriendlyName = vm == null ? null : vm.FriendlyName,
                        HostComplianceComputerID = id == 0 ? (int?)null : id,
                        HostName = hostName,
                        IsHostAssignedManually = vm != null && vm.IsHostAssignedManually
                    };
                }).ToList();
            });
        }

        /// <summary>
        /// The computer of a computer's related list (argument 0; 0 where it is not yet saved).
        /// </summary>
        private static int ComputerID(object[] args)
        {
            return args[0] == null ? 0 : Convert.ToInt32(args[0]);
        }

        /// <summary>
        /// The linked keys with the added ones and without the removed ones.
        /// </summary>
        private static HashSet<int> WithChanges(IEnumerable<int> linked, IEnumerable<int> added, IEnumerable<int> removed)
        {
            var ids = new HashSet<int>(linked);
            ids.UnionWith(added);
            ids.ExceptWith(removed);
            return ids;
        }

        /// <summary>
        /// The computer's licence allocations, keyed by licence: an added or updated change sets the allocation
        /// status of its licence's row (a new row for a licence not yet allocated), a removed change drops the row.
        /// Allocations with the removed status are not among them.
        /// </summary>
        private static List<ComputerLicensesListModel> ComputerLicenses(XpoSession session, int computerID, ListChanges<string, ComputerLicensesConsumptionModel> changes)
        {
            Dictionary<int, ComputerLicensesListModel> rows = session.Query<SoftwareLicenseAllocation>()
                .Where(a => a.ComplianceComputerIDNullable == computerID && a.SoftwareLicenseAllocationStatusID != RemovedAllocationStatus).ToList()
                .GroupBy(a => a.SoftwareLicenseID)
                .ToDictionary(g => g.Key, g => new ComputerLicensesListModel
                {
                    SoftwareLicenseAllocationID = g.First().SoftwareLicenseAllocationID,
                    SoftwareLicenseID = g.Key,
                    Allocated = g.First().SoftwareLicenseAllocationStatusID
                });
            foreach (ComputerLicensesConsumptionModel change in changes.Added.Concat(changes.Updated))
            {
                if (!rows.ContainsKey(change.SoftwareLicenseID))
                {
                    rows[change.SoftwareLicenseID] = new ComputerLicensesListModel { SoftwareLicenseAllocationID = change.SoftwareLicenseAllocationID, SoftwareLicenseID = change.SoftwareLicenseID };
                }
                rows[change.SoftwareLicenseID].Allocated = change.Allocated;
            }
            foreach (ComputerLicensesConsumptionModel change in changes.Removed)
            {
                rows.Remove(change.SoftwareLicenseID);
            }
            Dictionary<int, string> types = session.Query<SoftwareLicenseType>().ToDictionary(t => t.SoftwareLicenseTypeID, t => t.TypeDefaultValue);
            return session.Query<SoftwareLicense>().Where(l => rows.ContainsKey(l.SoftwareLicenseID)).OrderBy(l => l.Name).ToList().Select(l =>
            {
                ComputerLicensesListModel row = rows[l.SoftwareLicenseID];
                row.Key = l.SoftwareLicenseID.ToString();
                row.Name = l.Name;
                row.LicenseType = types.ContainsKey(l.LicenseTypeID) ? types[l.LicenseTypeID] : null;
                return row;
            }).ToList();
        }
    }
}
