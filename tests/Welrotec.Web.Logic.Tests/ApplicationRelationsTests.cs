/*
 * Checks the read side of applications: IApplicationsService lists, the licence service's
 * related-licence lists, and the range lookups behind the filter and edit drop-downs. Each test
 * opens a request as admin. Applications and licences are built through their edit strategies by
 * NewApplication and NewLicense, which save and reload so that IDs and publisher, product and
 * edition IDs are filled. Computers, users, evidence, and install or access rows are written
 * straight into the XPO session with Store. Lookups are found by class name via reflection and the
 * MVC dependency resolver. They receive their filter values or edited model through ModelMetadata
 * built by Metadata or MetadataOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Applications;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ApplicationRelationsTests
    {
        /// <summary>
        /// The edit tests' rights without application delete.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void AnApplicationsComputersContainersAndLicencesAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                ApplicationEditModel app = NewApplication("Related Corp", "Related Writer", "1.0");
                // REL-PC2 is stored first, so the REL-PC1, REL-PC2 order asserted below does not
                // follow insertion order.
                ComplianceComputer[] computers = Computers("REL-PC2", "REL-PC1");
                // A container is a computer with a host computer ID. Hosted on REL-PC1, it is
                // listed as container@host and is left out of the computer list, even though the
                // application is installed on it too.
                var container = new ComplianceComputer { ComputerName = "rel-box", HostComplianceComputerIDNullable = computers[1].ComplianceComputerID };
                Store(container);
                Install(app.SoftwareTitleID, computers[0], computers[1], container);
                // Licence A, type 1, is linked to the application and licence B, type 4, is not.
                // GetRelatedLicenses lists both anyway, because both are queued additions.
                int first = NewLicense("Related Licence A", 1, app.SoftwareTitleID).SoftwareLicenseID;
                int second = NewLicense("Related Licence B", 4).SoftwareLicenseID;

                Assert.Equal(new[] { "REL-PC1", "REL-PC2" }, applications.GetRelatedComputers(app.SoftwareTitleID).Select(c => c.ComputerName));
                Assert.Equal(new[] { "rel-box@REL-PC1" }, applications.GetRelatedContainers(app.SoftwareTitleID).Select(c => c.ContainerName + "@" + c.HostName));
                var changes = new ListChanges<int> { Added = { first, second } };
                // Priorities follow the order of the additions starting at 1, and each entry shows
                // its licence type name.
                List<ApplicationLicenseConsumptionListModel> related = applications.GetRelatedLicenses(new List<ApplicationLicenseConsumptionListModel>(), changes).ToList();
                Assert.Equal(new[] { "1:Related Licence A:Installation", "2:Related Licence B:Named User" }, related.Select(l => l.LicensePriority + ":" + l.Name + ":" + l.LicenseType));
                changes = new ListChanges<int> { Removed = { first } };
                // Removing A from the listed set renumbers B to priority 1.
                Assert.Equal(new[] { "1:Related Licence B" }, applications.GetRelatedLicenses(related, changes).Select(l => l.LicensePriority + ":" + l.Name));
            }
        }

        [Fact]
        public void EachKindOfEvidenceIsListedWithTheUnsavedChanges()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                InstallerEvidence[] installers = { new InstallerEvidence { DisplayName = "Evident Setup" }, new InstallerEvidence { DisplayName = "Evident Update" }, new InstallerEvidence { DisplayName = "Evident Tools" } };
                AccessEvidence[] accesses = { new AccessEvidence { Name = "evident.exe (remote)" }, new AccessEvidence { Name = "evident-web" } };
                FileEvidence[] files = { new FileEvidence { FileName = "evident.exe" }, new FileEvidence { FileName = "evidentsvc.exe" } };
                WMIEvidence[] wmis = { new WMIEvidence { DisplayName = "Evident Agent" }, new WMIEvidence { DisplayName = "Evident Service" } };
                // Evidence rows are stored first so their generated IDs exist before the
                // application links them.
                Store(installers);
                Store(accesses);
                Store(files);
                Store(wmis);
                // Saves links to installers Setup and Update, both access evidences, evident.exe
                // with rule 1, and the Agent WMI evidence.
                ApplicationEditModel app = NewApplication("Evidence Corp", "Evident", "5", m =>
                {
                    m.InstallerEvidence.Added.AddRange(new[] { installers[0].InstallerEvidenceID, installers[1].InstallerEvidenceID });
                    m.AccessEvidence.Added.AddRange(accesses.Select(a => a.AccessEvidenceID));
                    m.FileEvidence.Added.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = files[0].FileEvidenceID, ExistenceRule = 1 });
                    m.WMIEvidence.Added.Add(wmis[0].WMIEvidenceID);
                });
                int id = app.SoftwareTitleID;

                // Each GetRelated call lays the unsaved changes over the saved links. Adding Tools
                // and removing Update from Setup and Update gives Setup and Tools.
                var installerChanges = new ListChanges<int> { Added = { installers[2].InstallerEvidenceID }, Removed = { installers[1].InstallerEvidenceID } };
                Assert.Equal(new[] { "Evident Setup", "Evident Tools" }, applications.GetRelatedInstallerEvidences(id, installerChanges).Select(e => e.DisplayName));
                Assert.Equal(new[] { "evident-web" }, applications.GetRelatedAccessEvidences(id, new ListChanges<int> { Removed = { accesses[0].AccessEvidenceID } }).Select(e => e.Name));
                var fileChanges = new ListChanges<int, ApplicationFileEvidenceChangesModel>();
                // Updated changes the rule of an already saved file link from 1 to 2, and Added
                // brings in a new file. Both are listed with the rule given in the change.
                fileChanges.Updated.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = files[0].FileEvidenceID, ExistenceRule = 2 });
                fileChanges.Added.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = files[1].FileEvidenceID, ExistenceRule = 1 });
                Assert.Equal(new[] { "evident.exe:2", "evidentsvc.exe:1" }, applications.GetRelatedFileEvidence(id, fileChanges).Select(e => e.FileName + ":" + e.ExistenceRule));
                Assert.Equal(new[] { "Evident Agent", "Evident Service" }, applications.GetRelatedWMIEvidence(id, new ListChanges<int> { Added = { wmis[1].WMIEvidenceID } }).Select(e => e.DisplayName));
            }
        }

        [Fact]
        public void ASuitesEvidenceAndItsMembersSuitesAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                ApplicationEditModel writer = NewApplication("Suite Corp", "Suite Writer", "1");
                ApplicationEditModel sheet = NewApplication("Suite Corp", "Suite Sheet", "1");
                ApplicationEditModel paint = NewApplication("Suite Corp", "Suite Paint", "1");
                // The suite names writer as required and sheet as optional suite evidence;
                // Required defaults to false when it is not set.
                ApplicationEditModel suite = NewApplication("Suite Corp", "Suite Office", "1", m =>
                {
                    m.SuiteDetails.SuiteEvidenceType = ApplicationSuiteEvidenceType.SuiteEvidence;
                    m.SuiteEvidence.Added.Add(new ApplicationSuiteEvidenceChangesModel { SoftwareTitleID = writer.SoftwareTitleID, Required = true });
                    m.SuiteEvidence.Added.Add(new ApplicationSuiteEvidenceChangesModel { SoftwareTitleID = sheet.SoftwareTitleID });
                });
                // Unsaved, paint is added and sheet removed, so the listing shows paint (not
                // required) and writer (required).
                var changes = new ListChanges<int, ApplicationSuiteEvidenceChangesModel>();
                changes.Added.Add(new ApplicationSuiteEvidenceChangesModel { SoftwareTitleID = paint.SoftwareTitleID });
                changes.Removed.Add(new ApplicationSuiteEvidenceChangesModel { SoftwareTitleID = sheet.SoftwareTitleID });

                Assert.Equal(new[] { "Suite Corp Suite Paint 1:False", "Suite Corp Suite Writer 1:True" },
                    applications.GetRelatedSuiteEvidence(suite.SoftwareTitleID, changes).Select(s => s.FullName + ":" + s.Required));
                // From a member the query runs the other way, listing the suites that name it.
                // Here that is only the suite.
                Assert.Equal(new[] { suite.SoftwareTitleID }, applications.GetRelatedSuiteMemberEvidence(writer.SoftwareTitleID, new ListChanges<int, ApplicationSuiteEvidenceChangesModel>()).Select(s => s.SoftwareTitleID));
            }
        }

        [Fact]
        public void UnlicensedInstallsAndAccessCountTheComputersAndUsersWithoutAnAllocation()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                ApplicationEditModel app = NewApplication("Unlicensed Corp", "Unlicensed Writer", "1");
                ComplianceComputer[] computers = Computers("UNLIC-PC1", "UNLIC-PC2", "UNLIC-PC3");
                // Three computers have the application installed and two users have accessed it.
                // Each licence below allocates one of them, so installs are 3 - 1 = 2 unlicensed
                // and access is 2 - 1 = 1 unlicensed.
                Install(app.SoftwareTitleID, computers);
                ComplianceUser[] users = { new ComplianceUser { Domain = "CORP", UserName = "una" }, new ComplianceUser { Domain = "CORP", UserName = "ulf" } };
                Store(users);
                Store(users.Select(u => new AccessedSoftware { SoftwareTitleID = app.SoftwareTitleID, ComplianceUserID = u.ComplianceUserID }).ToArray());
                LicenseEditModel installLicence = NewLicense("Unlicensed Installs Licence", 1, app.SoftwareTitleID);
                // TreeKey carries the computer ID as text, and Assigned = true allocates that
                // computer to the licence.
                installLicence.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[0].ComplianceComputerID.ToString(), Assigned = true });
                // The licence is saved a second time because the allocation is queued after
                // NewLicense has already saved it.
                WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(installLicence);
                LicenseEditModel userLicence = NewLicense("Unlicensed Access Licence", 4, app.SoftwareTitleID);
                userLicence.UserConsumption.Consumption_Users.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[1].ComplianceUserID, Assigned = true });
                WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(userLicence);

                UnlicensedInstallsList installs = applications.GetUnlicensedInstalls().Single(u => u.SoftwareTitleID == app.SoftwareTitleID);
                Assert.Equal("Unlicensed Corp:3:1:2", installs.Publisher + ":" + installs.Installed + ":" + installs.Licensed + ":" + installs.Unlicensed);
                UnlicensedAccessList access = applications.GetUnlicensedAccess().Single(u => u.SoftwareTitleID == app.SoftwareTitleID);
                Assert.Equal("2:1:1", access.Accessed + ":" + access.Licensed + ":" + access.Unlicensed);
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                string[] names = { installLicence.Name, userLicence.Name };
                // Both licences are linked to the application, and each related-licence list gives
                // both of them in the same order, whatever their type.
                Assert.Equal(names, licenses.GetUnlicensedInstallsRelatedLicenses(app.SoftwareTitleID).Select(l => l.LicenseName));
                Assert.Equal(names, licenses.GetUnlicensedAccessRelatedLicenses(app.SoftwareTitleID).Select(l => l.LicenseName));
            }
        }

        [Fact]
        public void OverlappingApplicationsAreListedAndTheSharedInstallerEvidenceUnassigned()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                InstallerEvidence[] evidence = { new InstallerEvidence { DisplayName = "Overlap Setup" }, new InstallerEvidence { DisplayName = "Overlap Extras" } };
                Store(evidence);
                // Both versions share Overlap Setup, and only the first also has Overlap Extras.
                ApplicationEditModel first = NewApplication("Overlap Corp", "Overlap Writer", "1", m => m.InstallerEvidence.Added.AddRange(evidence.Select(e => e.InstallerEvidenceID)));
                ApplicationEditModel second = NewApplication("Overlap Corp", "Overlap Writer", "2", m => m.InstallerEvidence.Added.Add(evidence[0].InstallerEvidenceID));

                // Every title that shares evidence is listed, including the title asked about.
                Assert.Equal(new[] { first.SoftwareTitleID, second.SoftwareTitleID }, applications.GetOverlappingApplications(first.SoftwareTitleID).Select(o => o.OverlappingSoftwareTitleID));
                // Each overlap row names the shared evidence. Extras never appears because only
                // one title has it.
                Assert.All(applications.GetOverlappingApplications(second.SoftwareTitleID), o => Assert.Equal("Overlap Setup", o.InstallerEvidenceName));

                // Unassigning Setup from the first title ends the overlap and leaves that title
                // with Extras only.
                applications.UnassignInstallerEvidence(first.SoftwareTitleID, new[] { evidence[0].InstallerEvidenceID });

                Assert.Empty(applications.GetOverlappingApplications(second.SoftwareTitleID));
                Assert.Equal(new[] { "Overlap Extras" }, applications.GetRelatedInstallerEvidences(first.SoftwareTitleID, new ListChanges<int>()).Select(e => e.DisplayName));
            }
        }

        [Fact]
        public void TheNameExistsCheckFindsAnApplicationByItsPublisherProductVersionAndEdition()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                NewApplication("Named Corp", "Named Writer", "1", m => m.Edition = "Pro");
                NewApplication("Named Corp", "Named Writer", "2");

                // The arguments are the display name, the ID of a title to leave out (0 leaves
                // none out), then publisher, product, version and edition. The publisher matches
                // regardless of case ("named corp"). An empty edition matches only a title without
                // one, so version 1 without Pro is not found.
                Assert.True(applications.IsApplicationNameExists("Named Writer 1 Pro", 0, "Named Corp", "Named Writer", "1", "Pro", 0));
                Assert.True(applications.IsApplicationNameExists("Named Writer 2", 0, "named corp", "Named Writer", "2", "", 0));
                Assert.False(applications.IsApplicationNameExists("Named Writer 1", 0, "Named Corp", "Named Writer", "1", "", 0));
            }
        }

        [Fact]
        public void EditionsAndVersionsAreUpdatedFromTheChangesMadeOnTheClient()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                NewApplication("Ordered Corp", "Ordered Writer", "1", m => m.Edition = "Home");
                ApplicationEditModel app = NewApplication("Ordered Corp", "Ordered Writer", "2", m => m.Edition = "Pro");

                // The client sends the product's versions and editions as its drop-downs list them, ungrouped.
                var flatVersions = applications.GetApplicationVersionsForFilter(app.ProductID.Value).OrderBy(v => v.VersionWeight)
                    .Select(v => new ApplicationVersionModel { VersionID = v.VersionId, Name = v.VersionName, VersionWeight = v.VersionWeight, IsLocal = v.IsLocal }).ToList();
                var flatEditions = applications.GetApplicationEditionsForFilter(app.ProductID.Value).OrderBy(e => e.EditionWeight)
                    .Select(e => new ApplicationEditionModel { EditionID = e.EditionId, Name = e.EditionName, EditionWeight = e.EditionWeight, IsLocal = e.IsLocal }).ToList();
                var versionChanges = new ListChanges<int, ApplicationVersionChangesModel>();
                versionChanges.Added.Add(new ApplicationVersionChangesModel { Name = "3" });
                // The result is grouped, each element carrying its own Versions. The added "3"
                // comes back selected alongside 1 and 2.
                List<ApplicationVersionModel> versions = applications.UpdateVersions(app.PublisherID, app.ProductID, flatVersions, versionChanges).ToList();
                Assert.Equal("3", versions.First().Versions.Single(v => v.IsSelected).Name);
                Assert.Equal(new[] { "1", "2", "3" }, versions.SelectMany(p => p.Versions).Select(v => v.Name).OrderBy(n => n));
                var editionChanges = new ListChanges<int, ApplicationEditionChangesModel>();
                // An updated name that differs only in case ("home") selects the existing Home
                // edition instead of adding a new one, so two editions remain.
                editionChanges.Updated.Add(new ApplicationEditionChangesModel { Name = "home" });
                List<ApplicationEditionModel> editions = applications.UpdateEditions(app.PublisherID, app.ProductID, flatEditions, editionChanges).ToList();
                Assert.Equal(new[] { "Home" }, editions.SelectMany(p => p.Editions).Where(e => e.IsSelected).Select(e => e.Name));
                Assert.Equal(2, editions.SelectMany(p => p.Editions).Count());
            }
        }

        [Fact]
        public void TheApplicationDropDownsOfferPublishersProductsVersionsAndEditions()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ApplicationEditModel home = NewApplication("Dropdown Corp", "Dropdown Writer", "1", m => m.Edition = "Home");
                ApplicationEditModel pro = NewApplication("Dropdown Corp", "Dropdown Writer", "2", m => m.Edition = "Pro");
                NewApplication("Dropdown Corp", "Dropdown Sheet", "1");
                int product = home.ProductID.Value;
                // Filter values are KeyValueSet pairs, the form in which lookups receive the other
                // filter's selection.
                var publisher = new KeyValueSet { Key = home.PublisherID.Value, Value = "Dropdown Corp" };
                var application = new KeyValueSet { Key = product, Value = "Dropdown Writer" };

                // A publisher yields its products, and a product yields its versions or editions.
                // The key type differs between lookups: product names for
                // ApplicationNameRangeLookupStrategy and edition IDs for
                // ApplicationEditionRangeLookupStrategy.
                Assert.Contains(new KeyValuePair<object, string>(publisher.Key, "Dropdown Corp"), Lookup("ApplicationPublisherRangeLookupStrategy").Lookup());
                Assert.Equal(new[] { "Dropdown Sheet", "Dropdown Writer" }, Values(Lookup("ApplicationMultiRangeLookupStrategy"), "Publisher", new List<KeyValueSet> { publisher }));
                Assert.Equal(new[] { "Dropdown Sheet", "Dropdown Writer" }, Values(Lookup("ApplicationRangeLookupStrategy"), "Publisher", publisher));
                Assert.Equal(new object[] { "Dropdown Sheet", "Dropdown Writer" }, Keys(Lookup("ApplicationNameRangeLookupStrategy"), "PublisherName", publisher));
                Assert.Equal(new[] { "1", "2" }, Values(Lookup("ApplicationVersionRangeLookupStrategy"), "Application", application));
                Assert.Equal(new object[] { home.EditionID.Value, pro.EditionID.Value }, Keys(Lookup("ApplicationEditionRangeLookupStrategy"), "Application", application));
                // This lookup takes the product name as a plain string, and the next one takes a
                // KeyValueSetCollection.
                Assert.Equal(new[] { "Home", "Pro" }, Values(Lookup("ApplicationEditionNameRangeLookupStrategy"), "Application", "Dropdown Writer"));
                Assert.Equal(new[] { "Home", "Pro" }, Values(Lookup("EditionsNamesForApplicationsRangeLookupStrategy"), "Application", new KeyValueSetCollection { application }));
            }
        }

        [Fact]
        public void TheLicenceDropDownsOfferLicencesByTypeTheApplicationsOfLicencesAndTheCalTypes()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ApplicationEditModel writer = NewApplication("Licensed Corp", "Licensed Writer", "1");
                ApplicationEditModel sheet = NewApplication("Licensed Corp", "Licensed Sheet", "1");
                LicenseEditModel named = NewLicense("Dropdown Named Licence", 4, writer.SoftwareTitleID, sheet.SoftwareTitleID);
                LicenseEditModel installation = NewLicense("Dropdown Installation Licence", 1, writer.SoftwareTitleID);

                // Filtering by type 4 keeps the named licence and leaves out the installation
                // licence. With a null type, the all-licence lookup includes the installation
                // licence.
                List<string> ofType = Values(Lookup("ApplicationLicenseRangeLookupStrategy"), "LicenseType", (int?)4);
                Assert.Contains("Dropdown Named Licence", ofType);
                Assert.DoesNotContain("Dropdown Installation Licence", ofType);
                Assert.Contains("Dropdown Installation Licence", Values(Lookup("AllLicenseLookUpRangeLookupStrategy"), "LicenseType", null));
                var licences = new List<KeyValueSet> { new KeyValueSet { Key = named.SoftwareLicenseID }, new KeyValueSet { Key = installation.SoftwareLicenseID } };
                // There is one entry per licence-to-application link, so Writer, linked to both
                // licences, appears twice.
                Assert.Equal(new[] { "Licensed Corp Licensed Sheet 1", "Licensed Corp Licensed Writer 1", "Licensed Corp Licensed Writer 1" },
                    Values(WebHost.Resolve<ApplicationByLicenseRangeLookupStrategy>(), "LicenseIDs", licences));
                Assert.Equal(new object[] { 39, 40, 42 }, WebHost.Resolve<CALLicenseTypeRangeLookupStrategy>().Lookup().Select(t => t.Key));
            }
        }

        [Fact]
        public void TheStatusDropDownLeavesOutCanceledForAnInstalledApplicationAndTheLifeCycleStatusIsNotSupported()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ApplicationEditModel installed = NewApplication("Status Corp", "Status Writer", "1");
                // Installed is changed only on the in-memory model, not saved. The status lookup
                // reads it from the view data that MetadataOf attaches.
                installed.Installed = 2;
                ApplicationEditModel unused = NewApplication("Status Corp", "Status Writer", "2");
                var status = WebHost.Resolve<StatusRangeLookupStrategy>();

                // With Installed set to 2, Canceled is withheld. The unsaved-to model with the
                // loaded value still offers it.
                Assert.DoesNotContain(status.Lookup(MetadataOf(installed)), s => Equals(s.Key, SoftwareTitleAction.Canceled));
                Assert.Contains(status.Lookup(MetadataOf(unused)), s => Equals(s.Key, SoftwareTitleAction.Canceled));
                // The life-cycle status lookup throws NotSupportedException instead of returning
                // values.
                Assert.Throws<NotSupportedException>(() => Lookup("SoftwareLifeCycleStatusRangeLookupStrategy").Lookup(MetadataOf(unused)));
            }
        }

        [Fact]
        public void ANameHeldByAnotherApplicationIsReportedAndItsOwnIsNot()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                ApplicationEditModel holder = NewApplication("Held Corp", "Held Writer", "1");
                ApplicationEditModel other = NewApplication("Held Corp", "Held Writer", "2");

                // Leaving out other still finds holder. Leaving out holder itself finds nothing,
                // so a title's own name is not reported as a clash for that title.
                Assert.True(applications.IsApplicationNameExists("Held Writer 1", other.SoftwareTitleID, "Held Corp", "Held Writer", "1", "", 0));
                Assert.False(applications.IsApplicationNameExists("Held Writer 1", holder.SoftwareTitleID, "Held Corp", "Held Writer", "1", "", 0));
            }
        }

        [Fact]
        public void AnApplicationWithNoInstallsHasNoUnlicensedInstalls()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IApplicationsService applications = WebHost.Resolve<ILogic>().Applications;
                ApplicationEditModel installed = NewApplication("Uninstalled Corp", "Uninstalled Writer", "1");
                ApplicationEditModel uninstalled = NewApplication("Uninstalled Corp", "Uninstalled Writer", "2");
                Install(installed.SoftwareTitleID, Computers("UNINST-PC1", "UNINST-PC2"));

                // Only titles with install rows appear in the unlicensed install list; uninstalled
                // has none.
                Assert.Contains(applications.GetUnlicensedInstalls(), u => u.SoftwareTitleID == installed.SoftwareTitleID);
                Assert.DoesNotContain(applications.GetUnlicensedInstalls(), u => u.SoftwareTitleID == uninstalled.SoftwareTitleID);
            }
        }

        /// <summary>
        /// Creates an application through the application edit strategy, and loads it back.
        /// </summary>
        private static ApplicationEditModel NewApplication(string publisher, string product, string version, Action<ApplicationEditModel> change = null)
        {
            var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
            ApplicationEditModel model = strategy.LoadEmpty();
            model.Publisher = publisher;
            model.Product = product;
            model.Version = version;
            // change runs before Name is built, so an edition it sets becomes part of the name.
            // Null or empty parts are skipped, so an unset edition leaves no trailing space.
            change?.Invoke(model);
            model.Name = string.Join(" ", new[] { product, version, model.Edition }.Where(p => !string.IsNullOrEmpty(p)));
            strategy.Save(model);
            return strategy.Load(model.SoftwareTitleID);
        }

        /// <summary>
        /// Creates a licence of the type through the licence edit strategy, linked to the applications, and loads it back.
        /// </summary>
        private static LicenseEditModel NewLicense(string name, int licenseTypeID, params int[] applicationIDs)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(licenseTypeID);
            license.Name = name;
            license.LicenseTypeID = licenseTypeID;
            // Applications are queued as Added links, so the saved and reloaded licence lists
            // them.
            license.Applications.Added.AddRange(applicationIDs.Select(id => new ApplicationListModel { SoftwareTitleID = id }));
            strategy.Save(license);
            return strategy.Load(license.SoftwareLicenseID);
        }

        /// <summary>
        /// Saves each row in the request's session. Callers read the generated IDs off the rows
        /// afterwards, e.g. ComplianceComputerID.
        /// </summary>
        private static void Store<T>(params T[] rows)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            foreach (T row in rows)
            {
                session.Save(row);
            }
        }

        private static ComplianceComputer[] Computers(params string[] names)
        {
            ComplianceComputer[] computers = names.Select(n => new ComplianceComputer { ComputerName = n }).ToArray();
            Store(computers);
            return computers;
        }

        /// <summary>
        /// Stores the installations of the application on the computers, as inventory reports them.
        /// </summary>
        private static void Install(int softwareTitleID, params ComplianceComputer[] computers)
        {
            // Each install row is dated today and ties the title to a computer's stored ID.
            Store(computers.Select(c => new InstalledSoftware { SoftwareTitleID = softwareTitleID, ComplianceComputerID = c.ComplianceComputerID, InstallDate = DateTime.Today }).ToArray());
        }

        /// <summary>
        /// A lookup of the applications namespace, resolved from the container by its class name (most are internal).
        /// </summary>
        private static ICustomValueRangeLookupStrategy Lookup(string name)
        {
            // Passing true makes GetType throw on an unknown name instead of returning null.
            Type type = typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services.Applications." + name, true);
            return (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(type);
        }

        /// <summary>
        /// The metadata of a filter whose other filter has the value, as a list's filter bar hands it on.
        /// </summary>
        private static ModelMetadata Metadata(string filter, object value)
        {
            // Metadata for a plain string carries a FilterParams entry under
            // FilterParams.MetadataKey holding one filter name and value. A lookup reads that as
            // the other filter's current value.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(string));
            metadata.AdditionalValues[FilterParams.MetadataKey] = new FilterParams(new Dictionary<string, object> { { filter, value } });
            return metadata;
        }

        /// <summary>
        /// The metadata of a property of the application edit model, with the model as its parent, as the edit view gives it.
        /// </summary>
        private static ModelMetadata MetadataOf(ApplicationEditModel model)
        {
            // Status property metadata, with the model placed as a ViewDataDictionary under
            // Model_ViewData, so a lookup can read other properties of the edited model, such as
            // Installed.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForProperty(() => model.Status, typeof(ApplicationEditModel), "Status");
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(model);
            return metadata;
        }

        private static List<string> Values(ICustomValueRangeLookupStrategy lookup, string filter, object value)
        {
            // Runs the lookup with a single filter value and keeps only the displayed values, in
            // the order the lookup returns them.
            return lookup.Lookup(Metadata(filter, value)).Select(v => v.Value).ToList();
        }

        private static List<object> Keys(ICustomValueRangeLookupStrategy lookup, string filter, object value)
        {
            // Same as Values, but keeps the keys, whose type depends on the lookup.
            return lookup.Lookup(Metadata(filter, value)).Select(v => v.Key).ToList();
        }
    }
}
