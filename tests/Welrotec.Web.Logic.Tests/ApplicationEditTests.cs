/*
 * Drives the application edit persistence strategy resolved from WebHost through its whole cycle.
 * LoadEmpty gives a blank model. Callers set publisher, product, version, edition and name, and
 * queue evidence and licence changes on it. Save writes the model and fills SoftwareTitleID. Load,
 * LoadMultiple, Delete and DeleteMultiple read or remove titles again. Each test works inside a
 * request opened as admin with s_Rights, and checks results through the strategy, through the XPO
 * session's link tables, or through the applications service for versions, editions and history.
 * NewApplication and Changes build the inputs, and Versions mirrors the version list the edit form
 * posts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;
using static Welrotec.Web.Logic.Tests.PurchaseTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class ApplicationEditTests
    {
        /// <summary>
        /// Create, modify and delete rights for applications, plus create and modify for licences.
        /// The delete right is needed by ApplicationsAreDeleted, and the licence rights by the
        /// tests that link licences.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify", "CMApplications_delete", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void TheEmptyApplicationIsNewAndUnnamed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                // A zero SoftwareTitleID is what a new model starts with. Save treats a nonzero ID
                // as an existing title, as EachCheckOnSaveRefusesItsBadInput shows with
                // int.MaxValue.
                ApplicationEditModel application = WebHost.Resolve<ApplicationEditPersistenceStrategy>().LoadEmpty();

                Assert.Equal(0, application.SoftwareTitleID);
                Assert.True(string.IsNullOrEmpty(application.Product));
                Assert.Empty(application.LicenseOrder);
                // Resolving the service here only checks that the facade is available within the
                // same request.
                Assert.NotNull(WebHost.Resolve<ILogic>().Applications);
            }
        }

        [Fact]
        public void AnApplicationIsCreatedWithItsEditionsVersionsEvidenceAndLicences()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // NewLicense yields licence IDs. The order they are passed to Changes becomes the
                // licence order, so after loading, the site licence comes before the seat licence.
                int site = NewLicense("Create Studio site licence");
                int seat = NewLicense("Create Studio seat licence");

                ApplicationEditModel first = NewApplication(strategy, "Create Studio", "1.0", "Standard");
                first.InstallerEvidence.Added.AddRange(new[] { 8101, 8102 });
                first.AccessEvidence.Added.Add(8201);
                first.WMIEvidence.Added.Add(8301);
                // File evidence carries an existence rule with each ID, and that rule lands in the
                // link row's EvidenceExistenceRuleID, asserted as 2 below.
                first.FileEvidence.Added.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = 8401, ExistenceRule = 2 });
                // GetRelatedLicenses merges the queued additions into the current, empty order and
                // returns a new list. That list has to be assigned back to LicenseOrder, because
                // the model holds no separate licence change set.
                first.LicenseOrder = strategy.GetRelatedLicenses(first.LicenseOrder, Changes(site, seat));
                strategy.Save(first);

                // Reloading exposes the product that Save created or matched for "Create Studio".
                // Its ID is used to register version 2.0 against the same product.
                int productID = strategy.Load(first.SoftwareTitleID).ProductID.Value;
                ApplicationEditModel second = NewApplication(strategy, "Create Studio", "2.0", "Enterprise");
                // UpdateVersions gets null for the publisher ID, the product's current versions,
                // and an added "2.0", and returns the version order for the second model.
                second.VersionOrder = strategy.UpdateVersions(null, productID, Versions(productID), new ListChanges<int, ApplicationVersionChangesModel> { Added = { new ApplicationVersionChangesModel { Name = "2.0" } } });
                strategy.Save(second);

                ApplicationEditModel loaded = strategy.Load(first.SoftwareTitleID);
                var applications = WebHost.Resolve<ILogic>().Applications;
                int id = first.SoftwareTitleID;
                // FullName joins publisher, product, version and edition with spaces.
                Assert.Equal("Edit Tests Corp Create Studio 1.0 Standard", loaded.FullName);
                Assert.Equal(new[] { "Create Studio site licence", "Create Studio seat licence" }, loaded.LicenseOrder.Select(l => l.Name));
                Assert.Equal("Installation", loaded.LicenseOrder.First().LicenseType);
                // Evidence links are read straight from the session's link tables rather than
                // through the strategy, so this checks what Save actually stored.
                Assert.Equal(new[] { 8101, 8102 }, session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.SoftwareTitleID == id).Select(l => l.InstallerEvidenceID).ToArray());
                Assert.Equal(8201, session.Query<SoftwareTitleAccessEvidence>().Single(l => l.SoftwareTitleID == id).AccessEvidenceID);
                Assert.Equal(8301, session.Query<SoftwareTitleWMIEvidence>().Single(l => l.SoftwareTitleID == id).WMIEvidenceID);
                Assert.Equal(2, session.Query<SoftwareTitleFileEvidence>().Single(l => l.SoftwareTitleID == id && l.FileEvidenceID == 8401).EvidenceExistenceRuleID);
                // The same product name under the same publisher resolves to the same ProductID
                // instead of creating a second product.
                Assert.Equal(productID, strategy.Load(second.SoftwareTitleID).ProductID);
                // Ordering by weight gives registration order: 1.0 before 2.0 and Standard before
                // Enterprise.
                Assert.Equal(new[] { "1.0", "2.0" }, applications.GetApplicationVersionsForFilter(productID).OrderBy(v => v.VersionWeight).Select(v => v.VersionName));
                Assert.Equal(new[] { "Standard", "Enterprise" }, applications.GetApplicationEditionsForFilter(productID).OrderBy(e => e.EditionWeight).Select(e => e.EditionName));
            }
        }

        [Fact]
        public void AnApplicationIsLoadedChangedAndSavedWithItsHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int first = NewLicense("History Draw licence 1");
                int second = NewLicense("History Draw licence 2");
                ApplicationEditModel application = NewApplication(strategy, "History Draw", "5.0", "Home");
                application.InstallerEvidence.Added.Add(8501);
                application.LicenseOrder = strategy.GetRelatedLicenses(application.LicenseOrder, Changes(first, second));
                strategy.Save(application);
                // other shares the Home edition and pro shares version 5.0 with application.
                // Renaming application's version and edition below must leave both of them as they
                // were, which the assertions near the end check.
                ApplicationEditModel other = NewApplication(strategy, "History Draw", "4.0", "Home");
                strategy.Save(other);
                ApplicationEditModel pro = NewApplication(strategy, "History Draw", "5.0", "Pro");
                strategy.Save(pro);

                ApplicationEditModel loaded = strategy.Load(application.SoftwareTitleID);
                loaded.Notes = "Checked by audit";
                loaded.Version = "6.0";
                loaded.Edition = "Studio";
                loaded.InstallerEvidence.Added.Add(8502);
                loaded.InstallerEvidence.Removed.Add(8501);
                // Priorities are 1-based. With two licences, Count + 1 - priority maps 1 to 2 and
                // 2 to 1, which reverses the order.
                List<ApplicationLicenseConsumptionListModel> order = loaded.LicenseOrder.ToList();
                order.ForEach(l => l.LicensePriority = order.Count + 1 - l.LicensePriority);
                // With an empty change set, GetRelatedLicenses only re-sorts the edited list by
                // its new priorities.
                loaded.LicenseOrder = strategy.GetRelatedLicenses(order, new ListChanges<int>());
                strategy.Save(loaded);

                // Service packs hang off the version row. They are written against the ID of the
                // saved 6.0 version and come back through Load's ServicePackList.
                int versionID = strategy.Load(application.SoftwareTitleID).VersionID.Value;
                session.Save(new SoftwareTitleServicePack { SoftwareTitleVersionID = versionID, ServicePackName = "SP1" });
                session.Save(new SoftwareTitleServicePack { SoftwareTitleVersionID = versionID, ServicePackName = "SP2" });
                ApplicationEditModel saved = strategy.Load(application.SoftwareTitleID);
                int id = application.SoftwareTitleID;
                Assert.Equal(new[] { "SP1", "SP2" }, saved.ServicePackList.Select(p => p.Name));
                Assert.Equal("Checked by audit", saved.Notes);
                Assert.Equal("6.0", saved.Version);
                Assert.Equal(new[] { "History Draw licence 2", "History Draw licence 1" }, saved.LicenseOrder.Select(l => l.Name));
                Assert.Equal(new[] { 8502 }, session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.SoftwareTitleID == id).Select(l => l.InstallerEvidenceID).ToArray());
                Assert.Equal("Studio", saved.Edition);
                Assert.Equal("4.0 Home", strategy.Load(other.SoftwareTitleID).Version + " " + strategy.Load(other.SoftwareTitleID).Edition);
                Assert.Equal("5.0 Pro", strategy.Load(pro.SoftwareTitleID).Version + " " + strategy.Load(pro.SoftwareTitleID).Edition);
                // History starts with a Created entry and records each changed property with its
                // new value and the request's operator login. Notes are recorded under the
                // property name Comments.
                var history = WebHost.Resolve<ILogic>().Applications.GetApplicationHistory(id).ToList();
                Assert.Equal("Created", history.First().Action);
                Assert.Contains(history, h => h.Action == "Updated" && h.PropertyName == "Comments" && h.NewValue == "Checked by audit" && h.OperatorLogin == "admin");
                Assert.Contains(history, h => h.Action == "Updated" && h.PropertyName == "FullName" && h.NewValue == "Edit Tests Corp History Draw 6.0 Studio");
            }
        }

        [Fact]
        public void ApplicationsAreDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Four titles named 1 to 4 with no edition, each linked to installer evidence 8600
                // + its number (8601 to 8604), so the removal of links can be checked after
                // deleting.
                int[] ids = new[] { "1", "2", "3", "4" }.Select(v =>
                {
                    ApplicationEditModel application = NewApplication(strategy, "Delete Paint", v, null);
                    application.InstallerEvidence.Added.Add(8600 + int.Parse(v));
                    strategy.Save(application);
                    return application.SoftwareTitleID;
                }).ToArray();

                // The first title goes by Delete and the next two by DeleteMultiple. The titles
                // and their installer links are gone, leaving only title 4 and evidence 8604.
                strategy.Delete(ids[0]);
                strategy.DeleteMultiple(new[] { ids[1], ids[2] });

                // GetObjectByKey returning null is what marks a title as deleted.
                Assert.Equal(new[] { ids[3] }, ids.Where(id => session.GetObjectByKey<SoftwareTitle>(id) != null));
                Assert.Equal(new[] { 8604 }, session.Query<SoftwareTitleInstallerEvidence>().Where(l => ids.Contains(l.SoftwareTitleID)).Select(l => l.InstallerEvidenceID).ToArray());
                Assert.Equal("4", strategy.Load(ids[3]).Version);
            }
        }

        [Fact]
        public void EachPrivilegeGrantsTheApplicationFeaturesUpToItsLevel()
        {
            // Each level grants the features of the level below and more. ReadOnly lists and
            // reads, WritePublic adds modify and create, and Private adds delete.
            Assert.Equal(new[] { "CMApplications_list", "CMApplications_read" }, Granted(PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMApplications_list", "CMApplications_read", "CMApplications_modify", "CMApplications_create" }, Granted(PrivilegeType.WritePublic));
            Assert.Equal(new[] { "CMApplications_list", "CMApplications_read", "CMApplications_modify", "CMApplications_create", "CMApplications_delete" }, Granted(PrivilegeType.Private));
        }

        [Fact]
        public void AnUpdateKeepsOthersChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel application = NewApplication(strategy, "Merge Notes", "1.0", null);
                strategy.Save(application);
                // Two copies are loaded from the same state. theirs saves Notes first, then mine
                // saves only Classification. The later save keeps Notes because mine left that
                // property alone.
                ApplicationEditModel mine = strategy.Load(application.SoftwareTitleID);
                ApplicationEditModel theirs = strategy.Load(application.SoftwareTitleID);

                theirs.Notes = "Theirs";
                strategy.Save(theirs);
                mine.Classification = 2;
                strategy.Save(mine);

                ApplicationEditModel saved = strategy.Load(application.SoftwareTitleID);
                Assert.Equal("Theirs", saved.Notes);
                Assert.Equal(2, saved.Classification);
            }
        }

        [Fact]
        public void ApplicationsEditedTogetherTakeTheChangedVersionAndKeepTheirOwnNamesAndNotes()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel a = NewApplication(strategy, "Chisel", "6.0", "Studio");
                strategy.Save(a);
                ApplicationEditModel c = NewApplication(strategy, "Chisel", "7.0", "Ultimate");
                c.Notes = "C's own notes";
                strategy.Save(c);

                // LoadMultiple gives one model for both titles. Setting only Version applies it to
                // both, while each title keeps its own name, edition and notes.
                ApplicationEditModel both = strategy.LoadMultiple(new[] { a.SoftwareTitleID, c.SoftwareTitleID });
                both.Version = "8.0";
                strategy.Save(both);

                ApplicationEditModel savedA = strategy.Load(a.SoftwareTitleID);
                ApplicationEditModel savedC = strategy.Load(c.SoftwareTitleID);
                Assert.Equal(new[] { "Chisel 6.0 Studio", "8.0", "Studio" }, new[] { savedA.Name, savedA.Version, savedA.Edition });
                Assert.Equal(new[] { "Chisel 7.0 Ultimate", "8.0", "Ultimate", "C's own notes" }, new[] { savedC.Name, savedC.Version, savedC.Edition, savedC.Notes });
            }
        }

        [Fact]
        public void EachCheckOnSaveRefusesItsBadInput()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                ApplicationEditModel application = NewApplication(strategy, "Checked Sheet", "1.0", null);
                strategy.Save(application);
                // mine and theirs start from the same state. theirs saves a Notes change, and then
                // mine changes Notes too, which sets up the conflict.
                ApplicationEditModel mine = strategy.Load(application.SoftwareTitleID);
                ApplicationEditModel theirs = strategy.Load(application.SoftwareTitleID);
                theirs.Notes = "Theirs";
                strategy.Save(theirs);
                mine.Notes = "Mine";
                ApplicationEditModel missing = strategy.LoadEmpty();
                // An ID with no title behind it makes Save fail instead of creating a row.
                missing.SoftwareTitleID = int.MaxValue;

                // Save refuses mine because mine changed Notes after theirs had already changed
                // and saved the same property.
                Assert.Equal("Handling of concurrency conflicts is not supported.", Assert.Throws<NotSupportedException>(() => strategy.Save(mine)).Message);
                Assert.Equal("There is no application " + int.MaxValue + ".", Assert.Throws<InvalidOperationException>(() => strategy.Save(missing)).Message);
                Assert.Equal("model", Assert.Throws<ArgumentNullException>(() => strategy.Save(null)).ParamName);
            }
        }

        [Fact]
        public void RelatedRowsAddedAndRemovedBeforeTheSaveAreSavedAsListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int[] licenses = { NewLicense("Listed licence 1"), NewLicense("Listed licence 2"), NewLicense("Listed licence 3") };
                ApplicationEditModel application = NewApplication(strategy, "Listed Mail", "1.0", null);
                application.LicenseOrder = strategy.GetRelatedLicenses(application.LicenseOrder, Changes(licenses));
                var dropped = new ListChanges<int>();
                dropped.Removed.Add(licenses[1]);
                // Removing licence 2 before any save drops it from the order, and licences 1 and 3
                // keep their relative order.
                application.LicenseOrder = strategy.GetRelatedLicenses(application.LicenseOrder, dropped);
                application.InstallerEvidence.Added.AddRange(new[] { 8701, 8702, 8703 });
                // An ID that is added and then removed within the same unsaved change set ends up
                // not linked.
                application.InstallerEvidence.Removed.Add(8702);
                application.FileEvidence.Added.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = 8801, ExistenceRule = 1 });
                // An Updated entry for an ID that is still in Added overrides the rule given on
                // add, so the saved rule is 3.
                application.FileEvidence.Updated.Add(new ApplicationFileEvidenceChangesModel { FileEvidenceID = 8801, ExistenceRule = 3 });
                strategy.Save(application);

                int id = application.SoftwareTitleID;
                Assert.Equal(new[] { "Listed licence 1", "Listed licence 3" }, strategy.Load(id).LicenseOrder.Select(l => l.Name));
                Assert.Equal(new[] { 8701, 8703 }, session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.SoftwareTitleID == id).Select(l => l.InstallerEvidenceID).ToArray());
                Assert.Equal(3, session.Query<SoftwareTitleFileEvidence>().Single(l => l.SoftwareTitleID == id).EvidenceExistenceRuleID);
            }
        }

        /// <summary>
        /// Builds an application without saving it. Name is the non-null parts joined by spaces,
        /// e.g. "Delete Paint 1" when the edition is null; an empty edition would still add a
        /// space.
        /// </summary>
        private static ApplicationEditModel NewApplication(ApplicationEditPersistenceStrategy strategy, string product, string version, string edition)
        {
            ApplicationEditModel application = strategy.LoadEmpty();
            application.Publisher = "Edit Tests Corp";
            application.Product = product;
            application.Version = version;
            application.Edition = edition;
            application.Name = String.Join(" ", new[] { product, version, edition }.Where(n => n != null));
            return application;
        }

        /// <summary>
        /// A change set holding only additions, in the order given.
        /// </summary>
        private static ListChanges<int> Changes(params int[] added)
        {
            var changes = new ListChanges<int>();
            changes.Added.AddRange(added);
            return changes;
        }

        /// <summary>
        /// The versions of the product as the edit form lists them.
        /// </summary>
        private static IEnumerable<ApplicationVersionModel> Versions(int productID)
        {
            // Maps the filter rows into ApplicationVersionModel in weight order, with the product
            // ID filled in. This is the shape UpdateVersions takes as its current version list.
            return WebHost.Resolve<ILogic>().Applications.GetApplicationVersionsForFilter(productID).OrderBy(v => v.VersionWeight)
                .Select(v => new ApplicationVersionModel { VersionID = v.VersionId, Name = v.VersionName, ProductID = productID, VersionWeight = v.VersionWeight, IsLocal = v.IsLocal }).ToList();
        }

        private static string[] Granted(PrivilegeType privilege)
        {
            // Takes ApplicationAccessRight's right for the privilege and passes it, with the
            // privilege, to AccessRightTestData.Granted. The resulting feature names are compared
            // in order.
            return AccessRightTestData.Granted(new ApplicationAccessRight().GetAccessRight(privilege), privilege);
        }
    }
}
