/*
 * Exercises the application service from ILogic against the compliance database: listing by
 * operator-managed state, searching publishers, products, CAL licences, templates and suites,
 * changing status, deleting, and reading removal links. Every test opens an "admin" request scope
 * with s_Rights and resolves its services inside it. It builds rows either through NewApplication,
 * which saves through ApplicationEditPersistenceStrategy, or by writing them straight to the XPO
 * session. Each test uses its own publisher name so that its assertions can skip rows left by
 * other tests.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Applications;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ApplicationTests
    {
        /// <summary>
        /// Covers creating, changing and deleting applications, plus creating and changing
        /// licences, which one test needs to save a CAL licence.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify", "CMApplications_delete", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void ApplicationsAreListedByStatusSourceInstallsAndPublisher()
        {
            // Services resolved inside this block act for the "admin" request with these rights,
            // and the scope ends when the block disposes it.
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var applications = WebHost.Resolve<ILogic>().Applications;
                // One application per operator-managed state, all under one publisher and product,
                // so each status list should pick exactly one of them.
                int managed = NewApplication("Lists Corp", "Lister", "1", OperatorManageStates.UserManaged);
                int deferred = NewApplication("Lists Corp", "Lister", "2", OperatorManageStates.Deferred);
                int ignored = NewApplication("Lists Corp", "Lister", "3", OperatorManageStates.Excluded);
                // Only the discovered title gets an end-of-life date and, below, installations on
                // two computers.
                int unmanaged = NewApplication("Lists Corp", "Lister", "4", OperatorManageStates.Discovered, new DateTime(2030, 1, 31));
                Install(unmanaged, "LISTS-PC1", "LISTS-PC2");
                int publisherId = applications.SearchForPublisher("Lists Corp").Single().SoftwareTitlePublisherID;

                // Ids keeps the new IDs that the listing contains, in creation order, so rows from
                // other tests and the listing's own order do not affect the comparison.
                Assert.Equal(new[] { managed, deferred, ignored, unmanaged }, Ids(applications.GetAllApplications().Select(a => a.SoftwareTitleID), managed, deferred, ignored, unmanaged));
                Assert.Equal(new[] { managed }, Ids(applications.GetManagedApplications().Select(a => a.SoftwareTitleID), managed, deferred, ignored, unmanaged));
                Assert.Equal(new[] { deferred }, Ids(applications.GetDeferredApplications().Select(a => a.SoftwareTitleID), managed, deferred, ignored, unmanaged));
                Assert.Equal(new[] { ignored }, Ids(applications.GetIgnoredApplications().Select(a => a.SoftwareTitleID), managed, deferred, ignored, unmanaged));
                Assert.Equal(new[] { unmanaged }, Ids(applications.GetUnmanagedApplications().Select(a => a.SoftwareTitleID), managed, deferred, ignored, unmanaged));
                // The local list has one row per title, so titles in all four states count here.
                Assert.Equal(4, applications.GetLocalApplications().Count(a => a.Publisher == "Lists Corp"));
                // The installed list holds one row for the publisher, and its Installed count of 2
                // matches the two computers given to Install.
                InstalledApplicationsListModel installed = applications.GetInstalledApplications().Single(a => a.Publisher == "Lists Corp");
                Assert.Equal(2, installed.Installed);
                // The licence check refuses the end-of-support-life data, so the installed list leaves the date out.
                Assert.Null(installed.EndOfLifeDate);
                // Narrowed by product and publisher ID, the installed list returns only the title
                // with installations, while the search on the next line returns all four.
                Assert.Equal(unmanaged, applications.GetInstalledApplicationsByPublisher("Lister", publisherId).Single().SoftwareTitleID);
                Assert.Equal(4, applications.SearchForApplicationsInPublisher("Lister", publisherId).Count());
                Assert.Equal("Lister", applications.SearchApplicationForId(managed).Product);
                // The licence check refuses the application-recognition-only licence, so every application may be edited.
                Assert.True(applications.AreAllApplicationsEditable(new[] { managed, unmanaged }));
            }
        }

        [Fact]
        public void ApplicationsPublishersProductsCalApplicationsTemplatesAndSuitesAreSearched()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var applications = WebHost.Resolve<ILogic>().Applications;
                int member = NewApplication("Search Corp", "Finder", "1", OperatorManageStates.UserManaged);
                int other = NewApplication("Search Corp", "Finder", "2", OperatorManageStates.UserManaged);
                // The suite title is saved first as a plain application, then reloaded and saved
                // again with suite evidence that names member as a required part.
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel suite = strategy.Load(NewApplication("Search Corp", "Finder Suite", "1", OperatorManageStates.UserManaged));
                suite.SuiteDetails.SuiteEvidenceType = ApplicationSuiteEvidenceType.SuiteEvidence;
                suite.SuiteEvidence.Added.Add(new ApplicationSuiteEvidenceChangesModel { SoftwareTitleID = member, Required = true });
                strategy.Save(suite);
                // An empty licence of type 12 is filled in and linked to other, so other becomes
                // the CAL application of "Finder Device CAL".
                LicenseEditModel cal = WebHost.Resolve<ILogic>().Licenses.GetEmptyLicenseForEdit(12);
                cal.Name = "Finder Device CAL";
                cal.LicenseTypeID = 12;
                cal.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = other });
                WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(cal);
                // The template row goes straight through the XPO session, pointing at member and
                // marked as having install evidence.
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new TemplateApplication { TemplateApplicationID = 900001, SoftwareTitleID = member, Publisher = "Search Corp", Product = "Finder", FullName = "Search Corp Finder Template", UpdatedByARL = 1, HasInstallEvidence = true });

                // The publisher-plus-product query is expected to give three results.
                Assert.Equal(3, applications.SearchForApplications("Search Corp Finder").Count());
                // The lower-case query still finds "Search Corp", so the match ignores case.
                Assert.Equal("Search Corp", applications.SearchForPublisher("search corp").Single().PublisherName);
                Assert.Equal("Search Corp", applications.SearchForLicensedPublisher("search corp").Single().Publisher);
                Assert.Equal(new[] { "Finder", "Finder Suite" }, applications.SearchForProduct("Finder").Select(p => p.Product).OrderBy(p => p));
                Assert.Equal(new[] { other }, applications.SearchForCALApplications("Finder").Where(a => a.LicenseName == "Finder Device CAL").Select(a => a.SoftwareTitleID));
                ApplicationTemplateSearchModel template = applications.SearchForTemplateApplications("Finder Template").Single();
                // The key joins the title ID and the template ID with a slash, so a title ID of 42
                // gives "42/900001".
                Assert.Equal(member + "/900001", template.ApplicationSearchModelKey);
                // HasInstallEvidence on the template row is expected to map to InstallOnly.
                Assert.Equal(EvidenceCapability.InstallOnly, template.EvidenceCapability);
                // Given other's ID as a string, the suite evidence search yields member; the
                // member search on the next line, given the suite's ID, yields other.
                Assert.Equal(new[] { member }, applications.SearchSuiteEvidence("Search Corp", other.ToString()).Select(s => s.ApplicationId));
                Assert.Equal(new[] { other }, applications.SearchSuiteMemberEvidence("Search Corp", suite.SoftwareTitleID.ToString()).Select(s => s.ApplicationId));
            }
        }

        [Fact]
        public void ApplicationsHaveTheirStatusChangedAreDeletedAndKeepTheirHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var applications = WebHost.Resolve<ILogic>().Applications;
                int first = NewApplication("Status Change Corp", "Changer", "1", OperatorManageStates.Discovered);
                int second = NewApplication("Status Change Corp", "Changer", "2", OperatorManageStates.Discovered);

                // ChangeStatus takes the new state as its integer value and applies it to every ID
                // in the array.
                applications.ChangeStatus((int)OperatorManageStates.Deferred, new[] { first, second });
                Assert.Equal((int)OperatorManageStates.Deferred, applications.SearchApplicationForId(first).Status);
                Assert.Equal((int)OperatorManageStates.Deferred, applications.SearchApplicationForId(second).Status);
                // The status change adds nothing to the history, which still holds only the
                // creation.
                Assert.Equal(new[] { "Created" }, applications.GetApplicationHistory(first).Select(h => h.Action));

                // Only the listed ID is deleted, and the publisher's second title stays.
                applications.DeleteApplication(new[] { first });

                Assert.Equal(new[] { second }, applications.GetAllApplications().Where(a => a.Publisher == "Status Change Corp").Select(a => a.SoftwareTitleID));
            }
        }

        [Fact]
        public void AStatusChangeMovesAnApplicationBetweenTheLists()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var applications = WebHost.Resolve<ILogic>().Applications;
                int id = NewApplication("Move Corp", "Mover", "1", OperatorManageStates.Deferred);
                // kept starts in the same state but is not passed to ChangeStatus, so it must stay
                // in the deferred list.
                int kept = NewApplication("Move Corp", "Mover", "2", OperatorManageStates.Deferred);

                applications.ChangeStatus((int)OperatorManageStates.UserManaged, new[] { id });

                Assert.Contains(applications.GetManagedApplications(), a => a.SoftwareTitleID == id);
                Assert.DoesNotContain(applications.GetDeferredApplications(), a => a.SoftwareTitleID == id);
                Assert.Contains(applications.GetDeferredApplications(), a => a.SoftwareTitleID == kept);

                // A second change moves the same title from managed to ignored, so each list reads
                // the current state.
                applications.ChangeStatus((int)OperatorManageStates.Excluded, new[] { id });

                Assert.Contains(applications.GetIgnoredApplications(), a => a.SoftwareTitleID == id);
                Assert.DoesNotContain(applications.GetManagedApplications(), a => a.SoftwareTitleID == id);
            }
        }

        [Fact]
        public void TheApplicationsThatAnApplicationRemovesAndThatRemoveItAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var applications = WebHost.Resolve<ILogic>().Applications;
                int upgrade = NewApplication("Removal Corp", "Remover", "3", OperatorManageStates.UserManaged);
                int first = NewApplication("Removal Corp", "Remover", "1", OperatorManageStates.UserManaged);
                int second = NewApplication("Removal Corp", "Remover", "2", OperatorManageStates.UserManaged);
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The removal rows are written in reverse order, yet the expected result lists
                // first before second, the order in which the titles were made.
                session.Save(new SoftwareTitleRemoves { SoftwareTitleID = upgrade, RemovedSoftwareTitleID = second });
                session.Save(new SoftwareTitleRemoves { SoftwareTitleID = upgrade, RemovedSoftwareTitleID = first });

                Assert.Equal(new[] { first, second }, applications.GetSoftwareTitleRemoves(upgrade).Select(a => a.SoftwareTitleID));
                Assert.Equal(new[] { upgrade }, applications.GetSoftwareTitleRemovedby(first).Select(a => a.SoftwareTitleID));
                // A title that removes nothing gives an empty list.
                Assert.Empty(applications.GetSoftwareTitleRemoves(first));
            }
        }

        /// <summary>
        /// Builds a title through the edit strategy and returns the SoftwareTitleID that Save sets.
        /// The name joins product and version, so "Lister" and "1" give "Lister 1", and endOfLife
        /// stays null unless given.
        /// </summary>
        private static int NewApplication(string publisher, string product, string version, OperatorManageStates state, DateTime? endOfLife = null)
        {
            var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
            ApplicationEditModel application = strategy.LoadEmpty();
            application.Publisher = publisher;
            application.Product = product;
            application.Version = version;
            application.Name = product + " " + version;
            application.OperatorManageStateID = (int)state;
            application.EndOfLifeDate = endOfLife;
            strategy.Save(application);
            return application.SoftwareTitleID;
        }

        /// <summary>
        /// Stores the installations that inventory reports: one on each computer named.
        /// </summary>
        private static void Install(int softwareTitleId, params string[] computers)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            foreach (string name in computers)
            {
                // Each computer is saved before its installation row so that the row can take the
                // computer's ComplianceComputerID.
                var computer = new ComplianceComputer { ComputerName = name };
                session.Save(computer);
                session.Save(new InstalledSoftware { ComplianceComputerID = computer.ComplianceComputerID, SoftwareTitleID = softwareTitleId });
            }
        }

        /// <summary>
        /// Returns the IDs in ours that listed contains, in the order of ours; for listed {7, 9,
        /// 12} and ours {9, 10, 12} it returns {9, 12}.
        /// </summary>
        private static int[] Ids(System.Collections.Generic.IEnumerable<int> listed, params int[] ours)
        {
            return ours.Where(listed.Contains).ToArray();
        }
    }
}
