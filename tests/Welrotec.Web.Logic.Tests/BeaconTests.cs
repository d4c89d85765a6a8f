/*
 * xUnit tests that drive the beacon, subnet, site, target, action, rule and policy logic through
 * services resolved from WebHost, each test inside a request scope opened as "admin". Private
 * helpers at the end build fixtures through the same logic calls a page would use, and a few rows
 * are written straight through the XPO session instead. Because rules name their target and action
 * by text, a test must save the target and action before SaveRule refers to them. Names are fixed
 * strings, and several asserts filter by the IDs made in the same test because rows from other
 * tests can share the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Beacons;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    using Beacon = GalveTix.Compliance.Database.API.Beacon;

    public class BeaconTests
    {
        /// <summary>
        /// Beacons are saved and deleted through BeaconPersistenceStrategy and read and edited
        /// through ILogic.Beacon, so both paths must see the same rows.
        /// </summary>
        [Fact]
        public void BeaconsAreCreatedSavedAndDeletedThroughTheirStrategyWithTheirHistory()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<BeaconPersistenceStrategy>();
                var beacons = WebHost.Resolve<ILogic>().Beacon;
                int revision = Revision();
                // Guid.Empty is the parent value for a beacon with no parent; south then takes
                // north's UID as its parent.
                var north = NewBeacon("BEACONS NORTH", Guid.Empty);
                strategy.Save(north);
                var south = NewBeacon("BEACONS SOUTH", north.Overview.BeaconUID);
                strategy.Save(south);

                var loaded = beacons.GetBeaconById(south.BeaconId);
                loaded.Overview.BeaconDesc = "Second floor";
                beacons.SaveBeacon(loaded);
                // North is deleted after south was saved with north as parent.
                strategy.Delete(north.BeaconId);

                // Reloading through the strategy shows that this delete keeps north's UID in
                // south's ParentUID, unlike DeleteBeacons in a later test, which is expected to
                // set a child's ParentUID to Guid.Empty.
                var saved = strategy.Load(south.BeaconId);
                // "Not reported" and "No policy" are the values expected for a beacon that has
                // never reported.
                Assert.Equal(new object[] { "Second floor", north.Overview.BeaconUID, "Not reported", "No policy" },
                    new object[] { saved.Overview.BeaconDesc, saved.Overview.ParentUID, saved.Overview.VersionDetails, saved.Overview.PolicyStatus });
                Assert.Equal("21.0.1100", loaded.Overview.BeaconLatestVersion);
                var row = beacons.GetBeacons().Single(b => b.BeaconID == south.BeaconId); Assert.Equal("Not yet reported", row.BeaconStatus);
                Assert.DoesNotContain(beacons.GetBeacons(), b => b.BeaconID == north.BeaconId);
                // Two strategy saves, one SaveBeacon and one delete give four changes, so the
                // policy revision must rise by at least four; ">=" allows other writes to raise it
                // further.
                Assert.True(Revision() >= revision + 4);
                Assert.Equal(10, beacons.GetBeaconHistory(south.BeaconId).Count());
            }
        }

        /// <summary>
        /// Both subnets go to one beacon, and then only the lab subnet is disabled.
        /// </summary>
        [Fact]
        public void SubnetsAreAssignedToABeaconAndDisabled()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var beacons = WebHost.Resolve<ILogic>().Beacon;
                int beaconID = CreateBeacon("BEACONS WEST", null).BeaconID;
                SubnetModel office = NewSubnet("BEACONS SITE WEST", "10.61.0.0");
                SubnetModel lab = NewSubnet("BEACONS SITE WEST LAB", "10.62.0.0");

                beacons.AssignNewSubnetsToBeacon(new[] { office.SubnetID, lab.SubnetID }, beaconID);
                beacons.DisableSubnets(new[] { lab.SubnetID });

                Assert.Equal(new[] { "10.61.0.0/16", "10.62.0.0/16" }, beacons.GetAssignedBeaconSubnets(beaconID, null, null).Select(s => s.SubnetAddress));
                // The lower-case "lab" filter is expected to keep only the subnet whose site name
                // ends in "LAB".
                Assert.Equal(new[] { "10.62.0.0" }, beacons.GetAssignedBeaconSubnets(beaconID, null, "lab").Select(s => s.SubnetIP));
                // The disabled lab subnet still appears with GetAssignedSubnets(false) and is
                // still counted in AssociatedSubnets, but it drops out of
                // GetBeaconsAndSubnets(true).
                Assert.Contains(beacons.GetAssignedSubnets(false), s => s.SubnetID == lab.SubnetID && s.BeaconID == beaconID);
                Assert.Equal(new[] { office.SubnetID }, beacons.GetBeaconsAndSubnets(true).Where(b => b.BeaconID == beaconID).Select(b => b.SubnetID));
                Assert.Equal(2, beacons.GetBeaconById(beaconID).Overview.AssociatedSubnets.Count);
            }
        }

        [Fact]
        public void ABeaconsConfigurationXmlAndPropertyValuesAreRead()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var beacons = WebHost.Resolve<ILogic>().Beacon;
                Beacon parent = CreateBeacon("BEACONS HUB", null);
                Beacon child = CreateBeacon("BEACONS SPOKE", parent.BeaconUID);
                // Property values are written directly with the XPO session, not through the
                // beacon logic.
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new BeaconPropertyValue { BeaconID = parent.BeaconID, KeyName = "FolderStatisticsFileCount", Value = "3" });
                session.Save(new BeaconPropertyValue { BeaconID = child.BeaconID, KeyName = "FolderStatisticsFileCount", Value = "4" });
                session.Save(new BeaconPropertyValue { BeaconID = child.BeaconID, KeyName = "FolderStatisticsMaxAge", Value = "600" });

                // The configuration comes back as bytes and is decoded as UTF-8; the parent UID is
                // passed as a string.
                string xml = Encoding.UTF8.GetString(beacons.GetBeaconConfigurationXml(child.BeaconUID, parent.BeaconUID.ToString()));
                var widget = beacons.GetBeaconPropertyValuesForAllBeacons();

                Assert.Contains("BeaconName=\"BEACONS SPOKE\"", xml);
                Assert.Contains("BeaconName=\"BEACONS HUB\"", xml);
                Assert.Equal(new[] { "FolderStatisticsFileCount", "FolderStatisticsMaxAge" }, beacons.GetBeaconPropertyValues(child.BeaconID).Select(p => p.KeyName));
                // TotalFilesWaiting is expected to add FolderStatisticsFileCount over all beacons,
                // 3 + 4 = 7, and OldestPending to be the child's FolderStatisticsMaxAge of 600 as
                // a long.
                Assert.Equal(new object[] { 7, 600L }, new object[] { widget.TotalFilesWaiting, widget.OldestPending });
                Assert.Equal(BeaconExistence.ExistsInTenant, beacons.BeaconUIDExists(child.BeaconUID));
                Assert.Equal("Not yet reported", beacons.GetBeacons().Single(b => b.BeaconID == child.BeaconID).BeaconStatus);

                // DeleteBeacons takes beacon IDs as strings.
                beacons.DeleteBeacons(new[] { parent.BeaconID.ToString() });
                Assert.Equal(BeaconExistence.NotExists, beacons.BeaconUIDExists(parent.BeaconUID));
                Assert.Equal(Guid.Empty, beacons.GetBeaconById(child.BeaconID).Overview.ParentUID);
            }
        }

        [Fact]
        public void TheBeaconDropDownListsTheBeacons()
        {
            using (WebHost.BeginRequest("admin"))
            {
                Beacon east = CreateBeacon("BEACONS EAST", null);
                Beacon dock = CreateBeacon("BEACONS DOCK", east.BeaconUID);
                // The lookup type is fetched by full name from the assembly holding ILogicService,
                // with throwOnError true, so a missing type fails the test here; it is then built
                // through the MVC DependencyResolver.
                Type type = typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services.Sites.BeaconRangeLookupStrategy", true);
                var lookup = (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(type);

                var values = lookup.Lookup();

                // The "Unspecified" entry has a boxed int key of 0 while beacon entries use the
                // UID as a string, so a key of the wrong type would not match.
                Assert.Contains(new KeyValuePair<object, string>(0, "Unspecified"), values);
                Assert.Contains(new KeyValuePair<object, string>(east.BeaconUID.ToString(), "BEACONS EAST"), values);
                Assert.Contains(new KeyValuePair<object, string>(dock.BeaconUID.ToString(), "BEACONS DOCK"), values);
            }
        }

        [Fact]
        public void TheUpgradeModeAndVersionDropDownsShowTheBeaconVersions()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var modes = WebHost.Resolve<BeaconUpgradeModeRangeLookupStrategy>().Lookup();
                var versions = WebHost.Resolve<BeaconVersionsRangeLookupStrategy>().Lookup();

                // The keys are boxed ints, so the cast throws if a key has another type.
                Assert.Equal("Use the latest version (21.0 (build 1100))", modes.Single(m => (int)m.Key == BeaconUpgradeMode.UPGRADE_TO_LATEST).Value);
                Assert.Equal("Do not upgrade", modes.Single(m => (int)m.Key == BeaconUpgradeMode.DO_NOT_UPGRADE).Value);
                // Versions are expected newest first.
                Assert.Equal(new[] { "21.0 (build 1100)", "20.0 (build 1000)" }, versions.Select(v => v.Value));
            }
        }

        [Fact]
        public void TargetsAreSavedListedCopiedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var targets = WebHost.Resolve<ILogic>().Targets;
                // The IP value has spaces around it, and the loaded section is expected to hold it
                // without them.
                TargetsEditModel servers = SaveTarget("POLICY SERVERS", Section(ItemSelectionType.IpAddress, " 10.70.0.* ", ItemSelection.Include), Section(ItemSelectionType.Name, "SRV-OLD*", ItemSelection.Exclude));
                TargetsEditModel desks = SaveTarget("POLICY DESKS", Section(ItemSelectionType.Name, "DESK*", ItemSelection.Include));

                TargetsEditModel loaded = targets.GetTargetForEdit(servers.TargetId, false);
                TargetsEditModel copy = targets.GetTargetForEdit(servers.TargetId, true);
                targets.DeleteTarget(desks.TargetId);

                // Section sets IPAddress only for IP sections and Name otherwise, so the "??"
                // picks whichever the section holds; the selection key is cast back to
                // ItemSelection to print its name.
                Assert.Equal(new[] { "10.70.0.*|Include", "SRV-OLD*|Exclude" }, loaded.DynamicTargetsSectionList.Select(s => (s.IPAddress ?? s.Name) + "|" + (ItemSelection)s.SelectionType.Key));
                Assert.True(loaded.AllowAgentDeployment);
                // Passing true asks for a copy, which is expected to carry TargetId 0 and an empty
                // name.
                Assert.Equal(new object[] { 0, "" }, new object[] { copy.TargetId, copy.TargetName });
                // Name checks ignore case, and the second argument excludes that target's own ID,
                // so checking a target against itself gives false.
                Assert.True(targets.IsTargetNameExists("policy servers", 0));
                Assert.False(targets.IsTargetNameExists("policy servers", servers.TargetId));
                Assert.Contains(targets.GetTargetsList(), t => t.TargetID == servers.TargetId && t.TargetName == "POLICY SERVERS");
                Assert.DoesNotContain(targets.GetTargetsList(), t => t.TargetID == desks.TargetId);
            }
        }

        [Fact]
        public void ActionsAreSavedWithTheirPortsListedAndDeletedAndTheVMwareBladeIsUnlicensed()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var actions = WebHost.Resolve<ILogic>().Actions;
                int scanID = SaveAction("POLICY SCAN", "8080");
                int auditID = SaveAction("POLICY AUDIT", "9090");

                ActionsEditModel loaded = actions.GetActionForEdit(scanID, false);
                actions.DeleteAction(auditID);

                // SetupPortsForModel is expected to supply the first five ports, and SaveAction
                // appends the extra port last.
                Assert.Equal(new[] { "22", "135", "139", "443", "445", "8080" }, loaded.PingSweepPorts.Select(p => p.PortNumber));
                Assert.Equal(1, loaded.PerformAdoption);
                Assert.False(loaded.VMwarePurlBlade);
                Assert.True(loaded.GatherVMwareInventoryWithoutVMwareBlade);
                Assert.False(loaded.GatherVMwareInventoryWithVMwareBlade);
                Assert.True(actions.IsActionNameExists("policy scan", 0));
                Assert.Contains(actions.GetActionsList(), a => a.ActionID == scanID);
                Assert.DoesNotContain(actions.GetActionsList(), a => a.ActionID == auditID);
            }
        }

        [Fact]
        public void RulesAreSavedListedDisabledAndDeletedWithTheirStatusAndExecutionDetails()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var rules = WebHost.Resolve<ILogic>().Rules;
                int targetID = SaveTarget("POLICY LAPTOPS", Section(ItemSelectionType.Name, "LAP*", ItemSelection.Include)).TargetId;
                int actionID = SaveAction("POLICY INVENTORY", "7070");
                RulesEditModel nightly = SaveRule("POLICY NIGHTLY", "POLICY LAPTOPS", "POLICY INVENTORY", true);
                RulesEditModel weekly = SaveRule("POLICY WEEKLY", "POLICY LAPTOPS", "POLICY INVENTORY", false);
                // The run is written as a beacon would report it, with one NetworkDiscovery step
                // on a new beacon.
                int runID = WriteRun(nightly.RuleID, CreateBeacon("POLICY BEACON", null));

                RulesListModel listed = rules.GetRulesList().Single(r => r.RuleID == nightly.RuleID);
                // SaveRule maps key 0 to enabled and 1 to disabled, so this disables the nightly
                // rule; the edit view is expected to show the same key afterwards.
                listed.StatusVal.Key = 1;
                rules.UpdateRuleStatus(listed);
                rules.DeleteRule(weekly.RuleID);

                // SaveRule set Every.Key to 1, and the list is expected to show Every as "2"; the
                // policy test expects a RepeatInterval of 2 for the same setting.
                Assert.Equal(new object[] { "POLICY INVENTORY", ScheduleFrequency.Daily, "2", "POLICY LAPTOPS" },
                    new object[] { listed.Action, listed.ScheduleDetails.Frequency, listed.ScheduleDetails.Every, listed.Sites.Single() });
                // From WriteRun's step: step NetworkDiscovery with DevicesSucceeded 5 and
                // DevicesFailed 1 gives "NetworkDiscovery:5/1".
                Assert.Equal(new[] { "NetworkDiscovery:5/1" }, listed.CurrentRunResults.Select(r => r.TaskStepName + ":" + r.Succeeded + "/" + r.Failed));
                Assert.Equal(new[] { "POLICY BEACON|Succeeded" }, rules.GetExecutionStatusDetails(runID).ToList().Select(d => d.BeaconName + "|" + d.Status));
                Assert.Equal(1, rules.GetRuleForEdit(nightly.RuleID, false).RulesModel.StatusVal.Key);
                Assert.True(rules.IsRuleNameExists("policy nightly", 0));
                Assert.True(WebHost.Resolve<ILogic>().Targets.IsPartOfARule(targetID));
                Assert.True(WebHost.Resolve<ILogic>().Actions.IsPartOfARule(actionID));
                Assert.DoesNotContain(rules.GetRulesList(), r => r.RuleID == weekly.RuleID);
                // The rule's key to its action refuses the action's delete.
                Assert.ThrowsAny<Exception>(() => WebHost.Resolve<ILogic>().Actions.DeleteAction(actionID));
                // After the refused delete, the rule still names its action.
                Assert.Equal("POLICY INVENTORY", rules.GetRulesList().Single(r => r.RuleID == nightly.RuleID).Action);
            }
        }

        [Fact]
        public void ThePolicyIsBuiltFromTheRulesTargetsActionsAndSettings()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var layer = WebHost.Resolve<IComplianceDatabaseLayer>();
                SaveTarget("POLICY KIOSKS", Section(ItemSelectionType.IpAddress, "10.80.0.*", ItemSelection.Include));
                SaveAction("POLICY KIOSK SCAN", "6060");
                RulesEditModel rule = SaveRule("POLICY KIOSK RULE", "POLICY KIOSKS", "POLICY KIOSK SCAN", true);
                // Each SetPropertyValue returns the stored row; the two rows must have different
                // IDs.
                BeaconPolicyPropertyValue kioskMode = BeaconPolicyHelper.SetPropertyValue(layer, "BPolicyTestKioskMode", "on");
                BeaconPolicyPropertyValue kioskTimeout = BeaconPolicyHelper.SetPropertyValue(layer, "BPolicyTestKioskTimeout", "30");

                var policy = WebHost.Resolve<IBeaconPolicyLogic>().GetPolicy();
                var inPolicy = policy.Rules.Single(r => r.RuleID == rule.RuleID);

                Assert.Equal(2, inPolicy.Schedule.DailyTriggers.Single().RepeatInterval);
                // The action's port list is expected as comma-separated text that ends with the
                // extra port given to SaveAction.
                Assert.EndsWith(",6060", policy.Actions.Single(a => a.Name == "POLICY KIOSK SCAN").Properties.Single(p => p.Name == "BDiscoveryOptionsScanPortsList").Value);
                // Cast throws if any filter is not a SimpleFilter, so the target must hold exactly
                // one such filter.
                Assert.Equal("10.80.0.*", policy.Targets.Single(t => t.Name == "POLICY KIOSKS").Filters.Cast<Welrotec.Beacon.Data.PolicyModel.SimpleFilter>().Single().FilterValue);
                Assert.Contains(policy.Properties, p => p.Name == "BPolicyTestKioskMode" && p.Value == "on");
                Assert.Equal("on", BeaconPolicyHelper.GetPropertyValue(layer, "BPolicyTestKioskMode"));
                // After removal, GetPropertyValue is expected to return null for the name.
                BeaconPolicyHelper.RemovePropertyValue(layer, "BPolicyTestKioskMode");
                Assert.Null(BeaconPolicyHelper.GetPropertyValue(layer, "BPolicyTestKioskMode"));
                Assert.NotEqual(kioskMode.BeaconPolicyPropertyValueID, kioskTimeout.BeaconPolicyPropertyValueID);
                // The timeout property is removed too, so both policy properties this test added
                // are gone when it ends.
                BeaconPolicyHelper.RemovePropertyValue(layer, "BPolicyTestKioskTimeout");
            }
        }

        [Fact]
        public void ThePolicyHoldsEachEnabledRuleWithItsTargetAndActionAndLeavesOutTheDisabledOnes()
        {
            using (WebHost.BeginRequest("admin"))
            {
                SaveTarget("POLICY RULE TARGET", Section(ItemSelectionType.Name, "RT*", ItemSelection.Include));
                SaveTarget("POLICY IDLE TARGET", Section(ItemSelectionType.Name, "IT*", ItemSelection.Include));
                SaveAction("POLICY RULE ACTION", "5050");
                SaveAction("POLICY IDLE ACTION", "5151");
                RulesEditModel enabled = SaveRule("POLICY ENABLED RULE", "POLICY RULE TARGET", "POLICY RULE ACTION", true);
                RulesEditModel disabled = SaveRule("POLICY DISABLED RULE", "POLICY IDLE TARGET", "POLICY IDLE ACTION", false);

                var policy = WebHost.Resolve<IBeaconPolicyLogic>().GetPolicy();

                var rule = policy.Rules.Single(r => r.RuleID == enabled.RuleID);
                Assert.Equal(new object[] { "POLICY RULE TARGET", "POLICY RULE ACTION" }, new object[] { rule.TargetNames.Single(), rule.Action.Name });
                Assert.Contains(policy.Targets, t => t.Name == "POLICY RULE TARGET");
                Assert.Contains(policy.Actions, a => a.Name == "POLICY RULE ACTION");
                // The disabled rule, and the target and action that only it uses, are expected to
                // stay out of the policy.
                Assert.DoesNotContain(policy.Rules, r => r.RuleID == disabled.RuleID);
                Assert.DoesNotContain(policy.Targets, t => t.Name == "POLICY IDLE TARGET");
                Assert.DoesNotContain(policy.Actions, a => a.Name == "POLICY IDLE ACTION");
            }
        }

        [Fact]
        public void ASubnetAssignedToOneBeaconIsTakenFromTheOtherBeaconsUnassignedSubnets()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var beacons = WebHost.Resolve<ILogic>().Beacon;
                int first = CreateBeacon("BEACONS FIRST", null).BeaconID;
                int second = CreateBeacon("BEACONS SECOND", null).BeaconID;
                SubnetModel taken = NewSubnet("BEACONS SITE TAKEN", "10.91.0.0");
                SubnetModel free = NewSubnet("BEACONS SITE FREE", "10.92.0.0");

                beacons.AssignNewSubnetsToBeacon(new[] { taken.SubnetID }, first);

                // The "BEACONS SITE" filter also matches sites made by other tests, so the result
                // is narrowed to this test's two subnets before comparing.
                Assert.Equal(new[] { free.SubnetID }, beacons.GetUnassignedBeaconSubnets("BEACONS SITE").Select(s => s.SubnetID).Where(id => id == taken.SubnetID || id == free.SubnetID));
                Assert.DoesNotContain(beacons.GetUnassignedNewSubnets(true), s => s.SubnetID == taken.SubnetID);
                // Assert.Throws needs exactly System.Exception, not a subclass, when a subnet
                // already assigned to one beacon is assigned to another.
                Assert.Throws<Exception>(() => beacons.AssignNewSubnetsToBeacon(new[] { taken.SubnetID }, second));
                // The failed assignment must leave the second beacon with no subnets.
                Assert.Empty(beacons.GetAssignedBeaconSubnets(second, null, null));
            }
        }

        /// <summary>
        /// Builds one dynamic-target line: the value goes to IPAddress for IP lines and to Name for
        /// every other type, and both enums are stored as int keys.
        /// </summary>
        internal static DynamicTargetsSection Section(ItemSelectionType type, string value, ItemSelection selection)
        {
            var section = new DynamicTargetsSection();
            if (type == ItemSelectionType.IpAddress)
            {
                section.IPAddress = value;
            }
            else
            {
                section.Name = value;
            }
            section.SelectionDefinitionType.Key = (int)type;
            section.SelectionType.Key = (int)selection;
            return section;
        }

        /// <summary>
        /// Starts from the empty edit model; callers read TargetId from the returned model, so the
        /// save is expected to write the new ID back onto it.
        /// </summary>
        internal static TargetsEditModel SaveTarget(string name, params DynamicTargetsSection[] sections)
        {
            var targets = WebHost.Resolve<ILogic>().Targets;
            TargetsEditModel target = targets.GetEmptyTargetForEdit();
            target.TargetName = name;
            target.TargetDesc = name.ToLowerInvariant();
            target.AllowAgentDeployment = true;
            target.DynamicTargetsSectionList = sections.ToList();
            targets.SaveTarget(target);
            return target;
        }

        internal static int SaveAction(string name, string extraPort)
        {
            var actions = WebHost.Resolve<ILogic>().Actions;
            ActionsEditModel action = actions.GetEmptyActionForEdit();
            actions.SetupPortsForModel(action);
            action.ActionName = name;
            action.ActionDesc = name.ToLowerInvariant();
            action.PingSweepPorts.Add(new Port { PortNumber = extraPort });
            action.GatherVMwareInventoryWithVMwareBlade = false;
            action.GatherVMwareInventoryWithoutVMwareBlade = true;
            action.PerformAdoption = 1;
            actions.SaveAction(action);
            // The ID is found by name after saving, so Single throws if two actions share the
            // name.
            return actions.GetActionsList().Single(a => a.Name == name).ActionID;
        }

        /// <summary>
        /// Builds a daily rule at 02:30 today, AddHours(2.5) being two and a half hours, that names
        /// one target and one action by text; both must already exist.
        /// </summary>
        internal static RulesEditModel SaveRule(string name, string targetName, string actionName, bool enabled)
        {
            var rule = new RulesEditModel { RuleName = name, TargetName = new[] { targetName }, ActionName = actionName };
            rule.StatusVal.Key = enabled ? 0 : 1;
            rule.ScheduleDetails.SelectFrequency(ScheduleFrequency.Daily);
            rule.ScheduleDetails.Every.Key = 1;
            rule.ScheduleDetails.Time = DateTime.Today.AddHours(2.5);
            WebHost.Resolve<ILogic>().Rules.SaveRule(rule);
            return rule;
        }

        /// <summary>
        /// A run of the rule on the beacon, as the beacon reports it (no job of the program makes runs).
        /// </summary>
        private static int WriteRun(int ruleID, Beacon beacon)
        {
            // The run is saved before the step because the step copies run.TaskExecutionStatusID,
            // which must be set by then.
            var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            var run = new TaskExecutionStatus { BeaconRuleID = ruleID, TaskName = "Nightly run", DateStarted = DateTime.Now.AddHours(-1) };
            session.Save(run);
            // The step copies the run's start time, one hour ago, and reports 5 devices succeeded
            // and 1 failed.
            session.Save(new TaskExecutionStatusStep { TaskExecutionStatusID = run.TaskExecutionStatusID, TaskStepID = (int)InventoryType.NetworkDiscovery, BeaconUID = beacon.BeaconUID, Status = "Succeeded", DateStarted = run.DateStarted, DevicesSucceeded = 5, DevicesFailed = 1 });
            return run.TaskExecutionStatusID;
        }

        /// <summary>
        /// Only builds the edit model with a fresh UID; the caller saves it through the strategy.
        /// </summary>
        private static BeaconPropertiesEditModel NewBeacon(string name, Guid parentUID)
        {
            var model = new BeaconPropertiesEditModel();
            model.Overview.BeaconUID = Guid.NewGuid();
            model.Overview.BeaconName = name;
            model.Overview.UpgradeMode = BeaconUpgradeMode.UPGRADE_TO_LATEST;
            model.Overview.ParentUID = parentUID;
            return model;
        }

        /// <summary>
        /// A beacon made as the beacon's configuration page makes it.
        /// </summary>
        internal static Beacon CreateBeacon(string name, Guid? parentUID)
        {
            // The parent UID is passed as text, or null when there is none; the stored beacon is
            // then reloaded by the new UID.
            var beacons = WebHost.Resolve<ILogic>().Beacon;
            var model = new ConfigureBeaconModel
            {
                BeaconUID = Guid.NewGuid(),
                BeaconName = name,
                ParentBeaconUID = parentUID.HasValue ? parentUID.ToString() : null,
                UpgradeMode = BeaconUpgradeMode.UPGRADE_TO_APPROVED,
                Enabled = true
            };
            beacons.CreateBeacon(model);
            return beacons.GetBeaconByUID(model.BeaconUID.Value);
        }

        /// <summary>
        /// Each subnet gets its own new site, and the subnet reads SiteID after SaveSite, so that
        /// save must set it.
        /// </summary>
        private static SubnetModel NewSubnet(string siteName, string address)
        {
            var sites = WebHost.Resolve<ILogic>().Sites;
            var site = new SiteModel { SiteName = siteName, IsEnabled = true };
            sites.SaveSite(site);
            var subnet = new SubnetModel { SubnetIP = address, SubnetBits = 16, SiteID = site.SiteID, IsEnabled = true };
            sites.SaveSubnet(subnet);
            return subnet;
        }

        private static int Revision()
        {
            // Single throws unless there is exactly one BeaconPolicy row.
            return WebHost.Resolve<IComplianceDatabaseLayer>().BeaconPolicy.GetAll().Single().RevisionNumber;
        }
    }
}
