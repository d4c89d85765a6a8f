/*
 * Exercises the points rule service inside a simulated web request. Each test opens a request as
 * an administrator holding the licence create, modify and delete rights, resolves the service, and
 * builds its own rule sets and licences with the helpers at the end. Rule sets are saved through
 * the persistence strategy rather than the service, so the service's reads, searches, updates and
 * deletes are checked against data it did not write. Assertions filter by the names and IDs each
 * test created, so other rows in the database don't affect them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Licenses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PointsRuleTests
    {
        /// <summary>
        /// Every test in this class runs its request with these rights on licences.
        /// </summary>
        private static readonly string[] s_Rights = { "CMLicenses_create", "CMLicenses_modify", "CMLicenses_delete" };

        [Fact]
        public void RuleSetsAndRulesAreListedAndSearched()
        {
            // The request lasts for the using block; services resolved inside it act as the named
            // user with these rights.
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IPointsRulesService points = WebHost.Resolve<ILogic>().PointsRules;
                int pointsID = NewRuleSet("Listed points", LicenseType.SAMPoint, Rule("Small", 10, 2), Rule("Large", 20, 1, 3));
                int oracleID = NewRuleSet("Listed core factor", 16, Rule("Intel", 50));
                // Rules come back as list rows, so the rule's ID is found by name and then used to
                // open the rule for edit below.
                int ruleID = points.GetPointsRulesByPointsRuleSetID(pointsID, null).Single(r => r.PointsRuleName == "Large").PointsRuleID;
                // Pending edits from a form that has not been saved: the rule added here exists
                // only in this change list, not in the database.
                var changes = new ListChanges<int, PointsRuleEditModel>();
                changes.Added.Add(Rule("Unsaved", 30));

                Assert.Contains(points.GetPointsRuleSets(), s => s.PointsRuleSetID == pointsID && s.Name == "Listed points" && !s.IsShared);
                Assert.Contains(points.GetPointsRuleSets(), s => s.PointsRuleSetID == oracleID && s.LicenseType == 16);
                // Only the points set is expected, although the core factor set's name also
                // contains 'Listed' and the type passed is not the points set's own type.
                Assert.Equal(new[] { pointsID }, points.SearchPointsRules("Listed", LicenseType.SAMInvoice).Select(s => s.PointsRuleSetID));
                // Passing the change list merges its added rule with the two saved rules, giving
                // three names; they are sorted because the service's order is not asserted.
                Assert.Equal(new[] { "Large", "Small", "Unsaved" }, points.GetPointsRulesByPointsRuleSetID(pointsID, changes).Select(r => r.PointsRuleName).OrderBy(n => n));
                PointsRuleEditModel large = points.GetPointsRuleForEdit(pointsID, ruleID, changes);
                Assert.Equal(20, large.Points);
                // 'Large' was created with providers 1 and 3, which the edit model reports both as
                // IDs and as the selected entries of its provider list, expected to be Amazon Web
                // Services and Google Cloud Platform.
                Assert.Equal(new[] { 1, 3 }, large.ListOfSelectedCloudProviderIds);
                Assert.True(large.HostedLocationOptions.SelectedCloudServiceProviders);
                Assert.Equal(new[] { "Amazon Web Services", "Google Cloud Platform" }, large.HostedLocationOptions.CloudHostingProviders.Where(p => p.Selected).Select(p => p.Name));
                // The provider links stored for the rule are read back on their own, showing they
                // were saved and are not only carried on the edit model.
                Assert.Equal(new[] { 1, 3 }, points.GetAllSoftwareLicensePointsRuleCloudServiceProvider(ruleID).Select(p => p.CloudServiceProviderID));
            }
        }

        [Fact]
        public void ARuleSetIsCreatedLoadedUpdatedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IPointsRulesService points = WebHost.Resolve<ILogic>().PointsRules;
                int id = NewRuleSet("Edited points", LicenseType.SAMPoint, Rule("First", 10, 2), Rule("Second", 20));
                // The set's edit model carries a change list of rules; the updates, removals and
                // additions queued on it are applied together by Update.
                PointsRuleSetEditModel set = points.GetPointsRuleSetForEdit(id);
                List<PointsRuleModel> rules = points.GetPointsRulesByPointsRuleSetID(id, null).OrderBy(r => r.PointsRuleName).ToList();
                PointsRuleEditModel first = points.GetPointsRuleForEdit(id, rules[0].PointsRuleID, null);
                first.Points = 15;
                // Only provider 2 stays selected, so the saved 'First' rule should then list '2'
                // instead of its original provider.
                first.HostedLocationOptions.CloudHostingProviders.ForEach(p => p.Selected = p.CloudServiceProviderID == 2);
                set.Name = "Edited points renamed";
                set.PointsRules.Updated.Add(first);
                // 'Second' sorts after 'First', so rules[1] is the rule to remove.
                set.PointsRules.Removed.Add(points.GetPointsRuleForEdit(id, rules[1].PointsRuleID, null));
                set.PointsRules.Added.Add(Rule("Third", 30));
                points.Update(set);
                // Create takes only a name and a type with no rules and returns the new set's ID.
                var other = new PointsRuleSetEditModel { Name = "Created by the service", PointsRuleSetTypeID = 16 };
                int otherID = points.Create(other);

                Assert.Equal("Edited points renamed", points.GetPointsRuleSetForEdit(id).Name);
                Assert.Equal(LicenseType.SAMPoint, points.GetPointsRuleSetForEdit(id).PointsRuleSetTypeID);
                // CloudServiceProviders is text; 'Third' has no provider selected, so its entry
                // ends with an empty field after the last colon.
                Assert.Equal(new[] { "First:15:2", "Third:30:" }, points.GetPointsRulesByPointsRuleSetID(id, null)
                    .Select(r => r.PointsRuleName + ":" + r.Points + ":" + r.CloudServiceProviders).OrderBy(r => r));
                Assert.Equal(16, points.GetPointsRuleSetForEdit(otherID).PointsRuleSetTypeID);

                // No licence uses either set, so both are deleted along with their rules.
                points.DeletePointsRuleSets(new[] { id, otherID });

                Assert.DoesNotContain(points.GetPointsRuleSets(), s => s.PointsRuleSetID == id || s.PointsRuleSetID == otherID);
                Assert.Empty(points.GetPointsRulesByPointsRuleSetID(id, null));
                // Loading a deleted set for edit gives null rather than throwing.
                Assert.Null(points.GetPointsRuleSetForEdit(id));
            }
        }

        [Fact]
        public void LicencesUsingASetCloudProvidersAndUnlicensedLicenceTypesAreShown()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IPointsRulesService points = WebHost.Resolve<ILogic>().PointsRules;
                int id = NewRuleSet("Used points", LicenseType.SAMPoint, Rule("Any", 10));
                int first = NewLicense("Points licence one", id);
                int second = NewLicense("Points licence two", id);
                // A licence with no set, so the next assertion shows that only licences linked to
                // the given set are returned.
                NewLicense("Points licence without a set", null);
                int ibmID = NewRuleSet("Unlicensed PVU table", 24, Rule("Power", 120));

                // Checked against ID 0, the name of the saved set is reported as in use.
                Assert.True(points.IsPointsRuleSetNameInUse(0, "Used points"));
                Assert.Equal(new[] { first, second }, points.GetLicensesByPointsRuleSetID(id).Select(l => l.LicenseID).OrderBy(l => l));
                Assert.Equal(new[] { "Amazon Web Services", "Google Cloud Platform", "Microsoft Azure" }, points.GetAllCloudServiceProviders().Select(p => p.Name).Where(n => !n.StartsWith("Tests Cloud")));
                // The product's licence makes no term available, so the IBM licence types are unlicensed
                // and their rule sets are neither listed nor loaded.
                Assert.Equal(new[] { 24, 25, 41 }, points.GetUnlicensedSoftwareLicenseTypes().OrderBy(t => t));
                Assert.DoesNotContain(points.GetPointsRuleSets(), s => s.PointsRuleSetID == ibmID);
                Assert.Null(points.GetPointsRuleSetForEdit(ibmID));
            }
        }

        [Fact]
        public void DropDownsOfferTheLicensedRuleSetTypesAndTheSourceTypes()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                // Both lookups are resolved as concrete types and return key and display name
                // pairs in the order the drop-down shows them.
                IList<KeyValuePair<object, string>> types = WebHost.Resolve<PointsRuleSetLicenseTypesRangeLookupStrategy>().Lookup();
                IList<KeyValuePair<object, string>> sources = WebHost.Resolve<PointsRuleSetSourceTypesLookupStrategy>().Lookup();

                // Only keys 10 and 16 are expected, in this order, with the display names asserted
                // on the next line.
                Assert.Equal(new object[] { 10, 16 }, types.Select(t => t.Key));
                Assert.Equal(new[] { "Processor Points", "Oracle Processor Core Factor" }, types.Select(t => t.Value));
                // Source keys are PointsRuleSetState values; Shared, the second, is labelled with
                // the recognition library's name.
                Assert.Equal(new object[] { PointsRuleSetState.Custom, PointsRuleSetState.Shared }, sources.Select(s => s.Key));
                Assert.Equal("Application Recognition Library", sources[1].Value);
            }
        }

        [Fact]
        public void TheCloudDropDownsOfferTheProvidersRegionsZonesAndInstanceTypes()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                // Regions, zones and instance types come with the cloud inventory; no job of this program makes them.
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Names begin with 'Tests ' so TestsValues can pick these rows out of any others
                // the lookups return.
                session.Save(new CloudServiceRegion { Name = "Tests region west" });
                session.Save(new CloudServiceRegion { Name = "Tests region east" });
                session.Save(new AvailabilityZone { Name = "Tests zone b" });
                session.Save(new AvailabilityZone { Name = "Tests zone a" });
                session.Save(new CloudServiceInstanceType { Name = "Tests type large" });
                session.Save(new CloudServiceInstanceType { Name = "Tests type small" });

                // On-premises comes first, then the providers, in exactly this order.
                Assert.Equal(new[] { "On-premises", "Amazon Web Services", "Google Cloud Platform", "Microsoft Azure" },
                    CloudLookup("PointsRules.CloudServiceProviderValueRangeLookupStrategy").Select(v => v.Value).Where(n => !n.StartsWith("Tests Cloud")));
                // Only keys up to 3 are kept, so providers added elsewhere don't change the
                // expected 1, 3, 2 order.
                Assert.Equal(new object[] { 1, 3, 2 }, CloudLookup("PointsRules.CloudServiceProviderGridValueRangeLookupStrategy").Select(v => v.Key).Where(k => (int)k <= 3));
                // Each lookup returns its values sorted by name: 'west' was saved before 'east'
                // and 'zone b' before 'zone a', yet both come back in alphabetical order.
                Assert.Equal(new[] { "Tests region east", "Tests region west" }, TestsValues(CloudLookup("Computers.CloudServiceRegionLookupStrategy")));
                Assert.Equal(new[] { "Tests zone a", "Tests zone b" }, TestsValues(CloudLookup("Computers.CloudServiceAvailabilityZoneLookupStrategy")));
                Assert.Equal(new[] { "Tests type large", "Tests type small" }, TestsValues(CloudLookup("Computers.CloudServiceInstanceTypeLookupStrategy")));
            }
        }

        [Fact]
        public void ARuleSetsNameIsInUseByAnotherSetOnly()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IPointsRulesService points = WebHost.Resolve<ILogic>().PointsRules;
                int id = NewRuleSet("Named points", LicenseType.SAMPoint, Rule("Any", 10));
                int otherID = NewRuleSet("Other named points", LicenseType.SAMPoint, Rule("Any", 10));

                // A set's own name is no clash with itself: the check ignores the row whose ID is
                // passed, but not other sets.
                Assert.False(points.IsPointsRuleSetNameInUse(id, "Named points"));
                Assert.True(points.IsPointsRuleSetNameInUse(otherID, "Named points"));
            }
        }

        [Fact]
        public void ARuleSetThatALicenceUsesIsNotDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IPointsRulesService points = WebHost.Resolve<ILogic>().PointsRules;
                int usedID = NewRuleSet("Kept points", LicenseType.SAMPoint, Rule("Kept", 10, 1), Rule("Also kept", 20));
                int unusedID = NewRuleSet("Unused points", LicenseType.SAMPoint, Rule("Any", 10));
                NewLicense("Licence keeping its set", usedID);

                // The used set makes the whole call throw, and the assertions below show that the
                // unused set from the same call was kept as well, so nothing is deleted.
                Assert.Throws<InvalidOperationException>(() => points.DeletePointsRuleSets(new[] { usedID, unusedID }));

                Assert.Contains(points.GetPointsRuleSets(), s => s.PointsRuleSetID == usedID);
                Assert.Contains(points.GetPointsRuleSets(), s => s.PointsRuleSetID == unusedID);
                Assert.Equal(2, points.GetPointsRulesByPointsRuleSetID(usedID, null).Count());
                // The provider link of 'Kept' also survives the failed delete.
                Assert.Equal("1", points.GetPointsRulesByPointsRuleSetID(usedID, null).Single(r => r.PointsRuleName == "Kept").CloudServiceProviders);
            }
        }

        /// <summary>
        /// Saves a new rule set with its rules through the persistence strategy, as the set form
        /// would, and returns the ID that Save fills in on the model.
        /// </summary>
        private static int NewRuleSet(string name, int licenseTypeID, params PointsRuleEditModel[] rules)
        {
            var strategy = WebHost.Resolve<PointsRuleSetPersistenceStrategy>();
            PointsRuleSetEditModel set = strategy.LoadEmpty();
            set.Name = name;
            set.PointsRuleSetTypeID = licenseTypeID;
            set.PointsRules.Added.AddRange(rules);
            strategy.Save(set);
            return set.PointsRuleSetID;
        }

        /// <summary>
        /// A custom rule, as the rule form posts it, covering the cloud service providers with the IDs.
        /// </summary>
        private static PointsRuleEditModel Rule(string name, int points, params int[] cloudServiceProviderIDs)
        {
            // The provider list is fetched for each rule, and each entry's Selected flag is set
            // from the IDs, so a call with no IDs leaves every provider unselected.
            var providers = WebHost.Resolve<ILogic>().PointsRules.GetAllCloudServiceProviders();
            providers.ForEach(p => p.Selected = cloudServiceProviderIDs.Contains(p.CloudServiceProviderID));
            return new PointsRuleEditModel
            {
                PointsRuleName = name,
                Points = points,
                IsCustom = true,
                MinCores = 1,
                MaxCores = 64,
                HostedLocationOptions = new HostedLocationOptionsModel { OnPremises = true, CloudHostingProviders = providers }
            };
        }

        /// <summary>
        /// Finds a lookup strategy class by name under the services namespace of the logic assembly
        /// and runs it; passing true makes a wrong name throw instead of returning null.
        /// </summary>
        private static IList<KeyValuePair<object, string>> CloudLookup(string name)
        {
            Type type = typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services." + name, true);
            return ((ICustomValueRangeLookupStrategy)System.Web.Mvc.DependencyResolver.Current.GetService(type)).Lookup();
        }

        /// <summary>
        /// Keeps only the values this class saved, all of which begin with 'Tests '.
        /// </summary>
        private static IEnumerable<string> TestsValues(IList<KeyValuePair<object, string>> values)
        {
            return values.Select(v => v.Value).Where(v => v.StartsWith("Tests "));
        }

        /// <summary>
        /// Saves a SAMPoint licence linked to the given set, or to none when null, and returns the
        /// ID that Save fills in.
        /// </summary>
        private static int NewLicense(string name, int? pointsRuleSetID)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(LicenseType.SAMPoint);
            license.Name = name;
            license.PointsRuleSetID = pointsRuleSetID;
            strategy.Save(license);
            return license.SoftwareLicenseID;
        }
    }
}
