// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and table functions of an application's related lists (computers,
// containers, licences, each kind of evidence, suites), of unlicensed installs and access, of overlapping
// applications and of the application drop-downs, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterApplicationRelations()
        {
            // An application's installations on computers, and on containers with the computers that host them.
            XpoSession.RegisterView(session => Installations(session, false).Select(i => new ApplicationComputerListModel
            {
                ApplicationComputerListModelKey = i.Installation.SoftwareTitleID + "/" + i.Computer.ComplianceComputerID,
                SoftwareTitleID = i.Installation.SoftwareTitleID,
                ComplianceComputerID = i.Computer.ComplianceComputerID,
                ComputerName = i.Computer.ComputerName,
                InstallDate = i.Installation.InstallDate
            }));
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, string> names = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID, c => c.ComputerName);
                return Installations(session, true).Select(i => new ApplicationContainersListModel
                {
                    ApplicationContainersListModelKey = i.Installation.SoftwareTitleID + "/" + i.Computer.ComplianceComputerID,
                    SoftwareTitleID = i.Installation.SoftwareTitleID,
                    ComplianceComputerID = i.Computer.ComplianceComputerID,
                    ContainerName = i.Computer.ComputerName,
                    HostName = names.ContainsKey(i.Computer.HostComplianceComputerIDNullable.Value) ? names[i.Computer.HostComplianceComputerIDNullable.Value] : null
                });
            });

            // Unlicensed installs: the applications installed on more computers than have an allocation on a licence
            // linked to the application. Unlicensed access: the same for the users accessing applications.
            XpoSession.RegisterView(session =>
            {
                ILookup<int, InstalledSoftware> installations = session.Query<InstalledSoftware>().ToList().ToLookup(i => i.SoftwareTitleID);
                HashSet<Tuple<int, int>> allocated = AllocatedToLinkedLicenses(session, a => a.ComplianceComputerIDNullable);
                return ApplicationsWith(session, installations.Select(g => g.Key)).Select(t =>
                {
                    int[] computers = installations[t.Title.SoftwareTitleID].Select(i => i.ComplianceComputerID).Distinct().ToArray();
                    int licensed = computers.Count(c => allocated.Contains(Tuple.Create(t.Title.SoftwareTitleID, c)));
                    return new UnlicensedInstallsList
                    {
                        SoftwareTitleID = t.Title.SoftwareTitleID,
                        FullName = t.Title.FullName,
                        Publisher = t.Publisher,
                        Installed = computers.Length,
                        Licensed = licensed,
                        Unlicensed = computers.Length - licensed
                    };
                }).Where(u => u.Unlicensed > 0).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                ILookup<int, AccessedSoftware> accesses = session.Query<AccessedSoftware>().ToList().ToLookup(a => a.SoftwareTitleID);
                HashSet<Tuple<int, int>> allocated = AllocatedToLinkedLicenses(session, a => a.ComplianceUserIDNullable ?? a.AccessingUserIDNullable);
                return ApplicationsWith(session, accesses.Select(g => g.Key)).Select(t =>
                {
                    int[] users = accesses[t.Title.SoftwareTitleID].Select(a => a.ComplianceUserID).Distinct().ToArray();
                    int licensed = users.Count(u => allocated.Contains(Tuple.Create(t.Title.SoftwareTitleID, u)));
                    return new UnlicensedAccessList
                    {
                        SoftwareTitleID = t.Title.SoftwareTitleID,
                        FullName = t.Title.FullName,
                        Publisher = t.Publisher,
                        Accessed = users.Length,
                        Licensed = licensed,
                        Unlicensed = users.Length - licensed
                    };
                }).Where(u => u.Unlicensed > 0).ToList();
            });
            // The licences linked to the applications with unlicensed installs, and to those with unlicensed access.
            XpoSession.RegisterView(session => LinkedLicenses(session, session.Query<UnlicensedInstallsList>().Select(u => u.SoftwareTitleID),
                (titleID, license) => new UnlicensedInstallsRelatedLicenseListModel { SoftwareTitleID = titleID, SoftwareLicenseID = license.SoftwareLicenseID, LicenseName = license.Name }));
            XpoSession.RegisterView(session => LinkedLicenses(session, session.Query<UnlicensedAccessList>().Select(u => u.SoftwareTitleID),
                (titleID, license) => new UnlicensedAccessRelatedLicenseListModel { SoftwareTitleID = titleID, SoftwareLicenseID = license.SoftwareLicenseID, LicenseName = license.Name }));

            // The drop-downs: the applications that a licence is linked to; products by publisher; editions with their product's name.
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, SoftwareTitle> titles = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID);
                return session.Query<SoftwareTitleLicense>().ToList().Where(l => titles.ContainsKey(l.SoftwareTitleID)).Select(l => new ProductByLicense
                {
                    SoftwareLicenseID = l.SoftwareLicenseID,
                    SoftwareTitleID = l.SoftwareTitleID,
                    FullName = titles[l.SoftwareTitleID].FullName
                });
            });
            XpoSession.RegisterView(session => session.Query<SoftwareTitleProduct>().ToList().Select(p => new Product
            {
                ApplicationId = p.SoftwareTitleProductID,
                ApplicationName = p.ProductName,
                PublisherId = p.SoftwareTitlePublisherID
            }));
            XpoSession.RegisterTableFunction("dbo.ApplicationEditionInfo", (session, args) =>
            {
                Dictionary<int, string> products = session.Query<SoftwareTitleProduct>().ToDictionary(p => p.SoftwareTitleProductID, p => p.ProductName);
                return session.Query<SoftwareTitleEdition>().ToList().Select(e => new ApplicationEditionName
                {
                    EditionId = e.SoftwareTitleEditionID,
                    ProductName = products.ContainsKey(e.SoftwareTitleProductID) ? products[e.SoftwareTitleProductID] : null,
                    EditionName = e.EditionName
                }).ToList();
            });

            // An application's evidence, with the unsaved changes of the edit (argument 1) applied.
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationInstallerEvidenceListModelByApplication", (session, args) =>
            {
                IEnumerable<int> ids = WithChanges(session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.SoftwareTitleID == ApplicationID(args)).Select(l => l.InstallerEvidenceID), (ListChanges<int>)args[1]);
                return session.Query<InstallerEvidence>().ToList().Where(e => ids.Contains(e.InstallerEvidenceID)).OrderBy(e => e.DisplayName).Select(e => new ApplicationEvidenceInstallerListModel
                {
                    InstallerEvidenceID = e.InstallerEvidenceID,
                    DisplayName = e.DisplayName,
                    Version = e.Version,
                    Publisher = e.Publisher
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationAccessEvidenceListModelByApplication", (session, args) =>
            {
                IEnumerable<int> ids = WithChanges(session.Query<SoftwareTitleAccessEvidence>().Where(l => l.SoftwareTitleID == ApplicationID(args)).Select(l => l.AccessEvidenceID), (ListChanges<int>)args[1]);
                return session.Query<AccessEvidence>().ToList().Where(e => ids.Contains(e.AccessEvidenceID)).OrderBy(e => e.Name).Select(e => new ApplicationEvidenceAccessListModel
                {
                    AccessEvidenceID = e.AccessEvidenceID,
                    Name = e.Name
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationWMIEvidenceListModelByApplication", (session, args) =>
            {
                IEnumerable<int> ids = WithChanges(session.Query<SoftwareTitleWMIEvidence>().Where(l => l.SoftwareTitleID == ApplicationID(args)).Select(l => l.WMIEvidenceID), (ListChanges<int>)args[1]);
                return session.Query<WMIEvidence>().ToList().Where(e => ids.Contains(e.WMIEvidenceID)).OrderBy(e => e.DisplayName).Select(e => new ApplicationEvidenceWMIListModel
                {
                    WMIEvidenceID = e.WMIEvidenceID,
                    DisplayName = e.DisplayName,
                    Version = e.Version
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationFileEvidenceListModelByApplication", (session, args) =>
            {
                var changes = (ListChanges<int, ApplicationFileEvidenceChangesModel>)args[1];
                Dictionary<int, int> rules = session.Query<SoftwareTitleFileEvidence>().Where(l => l.SoftwareTitleID == ApplicationID(args)).ToDictionary(l => l.FileEvidenceID, l => l.EvidenceExistenceRuleID);
                foreach (ApplicationFileEvidenceChangesModel change in changes.Added.Concat(changes.Updated))
                {
                    rules[change.FileEvidenceID] = change.ExistenceRule;
                }
                foreach (ApplicationFileEvidenceChangesModel change in changes.Removed)
                {
                    rules.Remove(change.FileEvidenceID);
                }
                return session.Query<FileEvidence>().ToList().Where(e => rules.ContainsKey(e.FileEvidenceID)).OrderBy(e => e.FileName).Select(e => new ApplicationEvidenceFileListModel
                {
                    FileEvidenceID = e.FileEvidenceID,
                    FileName = e.FileName,
                    FileVersion = e.FileVersion,
                    ExistenceRule = rules[e.FileEvidenceID]
                }).ToList();
            });

            // A suite's evidence (the applications that it is made of) and an application's suite memberships.
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationSuiteEvidenceListModelByApplication", (session, args) =>
                SuiteLinks(session, ApplicationID(args), true, (ListChanges<int, ApplicationSuiteEvidenceChangesModel>)args[1]).Select(t => new ApplicationEvidenceSuiteListModel
                {
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher,
                    Required = t.Required
                }).ToList());
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationSuiteMembershipListModelByApplication", (session, args) =>
                SuiteLinks(session, ApplicationID(args), false, (ListChanges<int, ApplicationSuiteEvidenceChangesModel>)args[1]).Select(t => new ApplicationEvidenceSuiteMemberListModel
                {
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher,
                    Required = t.Required
                }).ToList());

            // The installer evidence of the application (argument 0) that other applications are recognised by too:
            // for each such evidence, every application linked to it, the application itself among them.
            XpoSession.RegisterTableFunction("dbo.List_OverlappingApplications", (session, args) =>
            {
                int id = Convert.ToInt32(args[0]);
                List<SoftwareTitleInstallerEvidence> links = session.Query<SoftwareTitleInstallerEvidence>().ToList();
                Dictionary<int, string> evidence = session.Query<InstallerEvidence>().ToDictionary(e => e.InstallerEvidenceID, e => e.DisplayName);
                Dictionary<int, string> titles = session.Query<SoftwareTitle>().ToDictionary(t => t.SoftwareTitleID, t => t.FullName);
                HashSet<int> own = new HashSet<int>(links.Where(l => l.SoftwareTitleID == id).Select(l => l.InstallerEvidenceID));
                return links.Where(l => own.Contains(l.InstallerEvidenceID)).GroupBy(l => l.InstallerEvidenceID)
                    .Where(g => g.Select(l => l.SoftwareTitleID).Distinct().Count() > 1)
                    .SelectMany(g => g.Select(l => l.SoftwareTitleID).Distinct().Select(titleID => new OverlappingApplicationsListModel
                    {
                        SoftwareTitleID = id,
                        OverlappingSoftwareTitleID = titleID,
                        OverlappingSoftwareTitleName = titles.ContainsKey(titleID) ? titles[titleID] : null,
                        InstallerEvidenceID = g.Key,
                        InstallerEvidenceName = evidence.ContainsKey(g.Key) ? evidence[g.Key] : null
                    })).ToList();
            });
        }

        /// <summary>
        /// An installation with its computer.
        /// </summary>
        private sealed class ComputerInstallation
        {
            public InstalledSoftware Installation { get; set; }

            public ComplianceComputer Computer { get; set; }
        }

        /// <summary>
        /// An application with its publisher's name, and whether it is required where it is linked to a suite.
        /// </summary>
        private sealed class TitleWithPublisher
        {
            public SoftwareTitle Title { get; set; }

            public string Publisher { get; set; }

            public bool Required { get; set; }
        }

        /// <summary>
        /// The installations on containers, or on the computers that are not containers.
        /// </summary>
        private static List<ComputerInstallation> Installations(XpoSession session, bool onContainers)
        {
            Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
            return session.Query<InstalledSoftware>().ToList()
                .Where(i => computers.ContainsKey(i.ComplianceComputerID) && computers[i.ComplianceComputerID].HostComplianceComputerIDNullable.HasValue == onContainers)
                .OrderBy(i => computers[i.ComplianceComputerID].ComputerName)
                .Select(i => new ComputerInstallation { Installation = i, Computer = computers[i.ComplianceComputerID] })
                .ToList();
        }

        /// <summary>
        /// The pairs (application, computer or user) where the computer or user has an allocation on a licence linked to the application.
        /// </summary>
        private static HashSet<Tuple<int, int>> AllocatedToLinkedLicenses(XpoSession session, Func<SoftwareLicenseAllocation, int?> allocatedTo)
        {
            ILookup<int, int> titlesByLicense = session.Query<SoftwareTitleLicense>().ToList().ToLookup(l => l.SoftwareLicenseID, l => l.SoftwareTitleID);
            return new HashSet<Tuple<int, int>>(session.Query<SoftwareLicenseAllocation>().ToList()
                .Where(a => allocatedTo(a).HasValue)
                .SelectMany(a => titlesByLicense[a.SoftwareLicenseID].Select(titleID => Tuple.Create(titleID, allocatedTo(a).Value))));
        }

        /// <summary>
        /// The rows that <paramref name="row"/> makes of each licence linked to one of the applications, with the application.
        /// </summary>
        private static List<T> LinkedLicenses<T>(XpoSession session, IEnumerable<int> titleIDs, Func<int, SoftwareLicense, T> row)
        {
            var wanted = new HashSet<int>(titleIDs);
            Dictionary<int, SoftwareLicense> licenses = session.Query<SoftwareLicense>().ToDictionary(l => l.SoftwareLicenseID);
            return session.Query<SoftwareTitleLicense>().ToList()
                .Where(l => wanted.Contains(l.SoftwareTitleID) && licenses.ContainsKey(l.SoftwareLicenseID))
                .OrderBy(l => l.SoftwareLicenseID)
                .Select(l => row(l.SoftwareTitleID, licenses[l.SoftwareLicenseID]))
                .ToList();
        }

        /// <summary>
        /// The applications with the IDs, each with its publisher's name.
        /// </summary>
        private static List<TitleWithPublisher> ApplicationsWith(XpoSession session, IEnumerable<int> ids)
        {
            var wanted = new HashSet<int>(ids);
            Dictionary<int, SoftwareTitleProduct> products = session.Query<SoftwareTitleProduct>().ToDictionary(p => p.SoftwareTitleProductID);
            Dictionary<int, string> publishers = session.Query<SoftwareTitlePublisher>().ToDictionary(p => p.SoftwareTitlePublisherID, p => p.PublisherName);
            return session.Query<SoftwareTitle>().ToList().Where(t => wanted.Contains(t.SoftwareTitleID)).OrderBy(t => t.FullName).Select(t => new TitleWithPublisher
            {
                Title = t,
                Publisher = products.ContainsKey(t.SoftwareTitleProductID) && publishers.ContainsKey(products[t.SoftwareTitleProductID].SoftwareTitlePublisherID)
                    ? publishers[products[t.SoftwareTitleProductID].SoftwareTitlePublisherID]
                    : null
            }).ToList();
        }

        /// <summary>
        /// The application of an application's related list (argument 0; 0 where it is not yet saved).
        /// </summary>
        private static int ApplicationID(object[] args)
        {
            return args[0] == null ? 0 : Convert.ToInt32(args[0]);
        }

        /// <summary>
        /// The linked keys with the unsaved additions and without the unsaved removals.
        /// </summary>
        private static HashSet<int> WithChanges(IEnumerable<int> linked, ListChanges<int> changes)
        {
            var ids = new HashSet<int>(linked);
            ids.UnionWith(changes.Added);
            ids.ExceptWith(changes.Removed);
            return ids;
        }

        /// <summary>
        /// The applications that make up the suite (children), or the suites that the application belongs to (parents),
        /// with the unsaved changes applied.
        /// </summary>
        private static List<TitleWithPublisher> SuiteLinks(XpoSession session, int id, bool children, ListChanges<int, ApplicationSuiteEvidenceChangesModel> changes)
        {
            Dictionary<int, bool> required = session.Query<SoftwareTitleHierarchy>().ToList()
                .Where(h => (children ? h.ParentSoftwareTitleID : h.ChildSoftwareTitleID) == id)
                .ToDictionary(h => children ? h.ChildSoftwareTitleID : h.ParentSoftwareTitleID, h => h.IsMandatory);
            foreach (ApplicationSuiteEvidenceChangesModel change in changes.Added.Concat(changes.Updated))
            {
                required[change.SoftwareTitleID] = change.Required;
            }
            foreach (ApplicationSuiteEvidenceChangesModel change in changes.Removed)
            {
                required.Remove(change.SoftwareTitleID);
            }
            List<TitleWithPublisher> titles = ApplicationsWith(session, required.Keys);
            titles.ForEach(t => t.Required = required[t.Title.SoftwareTitleID]);
            return titles;
        }
    }
}
