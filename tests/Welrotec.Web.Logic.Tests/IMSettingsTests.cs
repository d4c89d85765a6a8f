/*
 * Integration tests of the inventory settings logic, each working inside a request begun for the
 * admin login and reaching services through WebHost.Resolve. Most tests change a model from
 * GetIMSettings, store it with SaveIMSettings and read it back to check the round trip. Others
 * drive beacon groups, agent upgrade versions and targets, master configuration file revisions,
 * per-platform file scans, agent status and the settings drop-downs. The helpers SaveTarget and
 * SaveComputer store new rows through the targets logic or the computer persistence strategy and
 * return the keys those saves assign. Test rows get distinct name prefixes, and results are
 * filtered by those prefixes so other data in the database doesn't change the expected lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Beacons;
using Welrotec.Web.Logic.Services.IMSettings;
using Welrotec.Web.Logic.Services.IMSettings.FileScans;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    using Beacon = GalveTix.Compliance.Database.API.Beacon;

    public class IMSettingsTests
    {
        [Fact]
        public void InventorySettingsAreLoadedAndSavedWithoutTheIBMLicence()
        {
            // The logic, sessions and saves below are all used inside the request this block opens
            // and disposes.
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().IMSettings;
                IMSettingsModel model = settings.GetIMSettings();
                // The model is set up for edit before its values change, and the second round trip
                // below does the same.
                settings.SetupModelForEdit(model);
                model.BeaconDownloadInterval = 45;
                model.RestrictPolicyToTargetedDevicesOnly = true;
                model.ReRunDeferDuration = 3;
                // The time unit is chosen by its key, not by a label.
                model.RerunDeferTimeUnits.Key = 0;
                model.EnableDockerScanning = true;
                model.EnableIBMPVUScanning = true;
                model.EnableIBMPVUVMWareScanning = false;
                // Real targets are stored first so the managed targets below point at keys that
                // exist.
                int east = SaveTarget("IM PVU EAST"), west = SaveTarget("IM PVU WEST");
                model.ManagedTargets = new List<IBMPVUManagedTarget> { new IBMPVUManagedTarget { TargetId = east }, new IBMPVUManagedTarget { TargetId = west } };
                settings.SaveIMSettings(model);

                IMSettingsModel saved = settings.GetIMSettings();
                // The five scalar values are compared as one array, so a failure shows them all
                // together.
                Assert.Equal(new object[] { 45, true, 3, 0, true }, new object[] { saved.BeaconDownloadInterval, saved.RestrictPolicyToTargetedDevicesOnly, saved.ReRunDeferDuration, saved.RerunDeferTimeUnits.Key, saved.EnableDockerScanning });
                // The managed targets read back as stored, east first and then west.
                Assert.Equal(new[] { east, west }, saved.ManagedTargets.Select(t => t.TargetId.Value));
                // PVU scanning was switched on above, yet the settings still report no IBM
                // licence.
                Assert.False(saved.IsIBMLicensed);

                // A delay of an hour and a half reads back in minutes.
                settings.SetupModelForEdit(saved);
                saved.ReRunDeferDuration = 90;
                saved.RerunDeferTimeUnits.Key = 1;
                settings.SaveIMSettings(saved);
                saved = settings.GetIMSettings();
                // The pair comes back exactly as given, 90 with key 1, and is not rescaled to
                // another unit.
                Assert.Equal(new[] { 90, 1 }, new[] { saved.ReRunDeferDuration, saved.RerunDeferTimeUnits.Key });
            }
        }

        [Fact]
        public void BeaconGroupsAreSavedWithTheirBeaconsAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().IMSettings;
                // Two beacons are created so the first group can be saved with real beacon keys.
                Beacon east = BeaconTests.CreateBeacon("IMSETTINGS EAST", null);
                Beacon west = BeaconTests.CreateBeacon("IMSETTINGS WEST", null);
                var first = new BeaconGroupEditModel { Name = "IM group one", Description = "First" };
                // Beacons join a group as a change list of added keys, not as a full list.
                first.BeaconGroupBeaconsChanges.Added = new List<int> { east.BeaconID, west.BeaconID };
                settings.SaveBeaconGroup(first);
                var second = new BeaconGroupEditModel { Name = "IM group two", Description = "Second" };
                // The second group has no beacons and only supplies a key for the checks below.
                settings.SaveBeaconGroup(second);

                // The names are sorted because the test doesn't rely on the order the beacons are
                // returned in.
                Assert.Equal(new[] { "IMSETTINGS EAST", "IMSETTINGS WEST" }, settings.GetSelectedBeaconsForBeaconGroup(first.BeaconGroupID, null).Select(b => b.BeaconName).OrderBy(n => n));
                Assert.Equal("Second", settings.GetBeaconGroupForEdit(second.BeaconGroupID).Description);
                // "IM GROUP ONE" differs from "IM group one" only in case, and it is still
                // reported as taken when the second group's key is passed in.
                Assert.False(settings.IsBeaconGroupNameUnique("IM GROUP ONE", second.BeaconGroupID));
                settings.DeleteBeaconGroup(first.BeaconGroupID);
                // Only group names with the test prefix are compared, so other groups in the
                // database don't count.
                Assert.Equal(new[] { "IM group two" }, settings.GetBeaconGroupList().Where(g => g.Name.StartsWith("IM group")).Select(g => g.Name));
            }
        }

        [Fact]
        public void AgentUpgradeVersionsAndTargetsAreSavedWithTheVersionsAlerts()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().IMSettings;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Both packages use type 2, and only 95.2 below is flagged for use in the agent
                // policy.
                session.Save(new AvailablePackage { AvailablePackageTypeID = 2, FullName = "agents/95.1/managesoft.msi", Version = "95.1", Build = "100" });
                session.Save(new AvailablePackage { AvailablePackageTypeID = 2, FullName = "agents/95.2/managesoft.msi", Version = "95.2", Build = "200", UseInAgentPolicy = true });
                var type = new AlertType { Name = "AgentVersionDeprecated", Message = "Agent {0} is deprecated" };
                session.Save(type);
                // The alert stores only the argument 95.2, and its type's message "Agent {0} is
                // deprecated" becomes "Agent 95.2 is deprecated" in the notifications.
                session.Save(new Alert { AlertTypeID = type.AlertTypeID, MessageArgument = "95.2", CreationDate = DateTime.Today });
                int north = SaveTarget("IM TARGET NORTH"), south = SaveTarget("IM TARGET SOUTH");

                IMSettingsModel model = settings.GetIMSettings();
                // Both PVU scanning switches are turned off before saving, as in the later
                // round-trip tests.
                model.EnableIBMPVUScanning = model.EnableIBMPVUVMWareScanning = false;
                model.UpgradeMode = AgentUpgradeModeTypes.All;
                // Upgrade targets are also given as a change list of added keys.
                model.AgentUpgradeTargetsChanges = new ListChanges<int> { Added = new List<int> { north, south } };
                settings.SaveIMSettings(model);

                IMSettingsModel saved = settings.GetIMSettings();
                // The version to deploy is 95.2, the package flagged for the agent policy, not the
                // one stored first.
                Assert.Equal(new object[] { "95.2", AgentUpgradeModeTypes.All }, new object[] { saved.VersionToDeploy, settings.GetAgentUpgradeModeType() });
                Assert.Contains(saved.Notifications, n => n.Message == "Agent 95.2 is deprecated");
                // The versions come newest first, 95.2 before 95.1.
                Assert.Equal(new[] { "95.2", "95.1" }, settings.GetAgentUpgradeVersions().Where(v => v.FriendlyVersionString.StartsWith("95.")).Select(v => v.FriendlyVersionString));
                // The keys are sorted, and north was created before south, so it is expected
                // first.
                Assert.Equal(new[] { north, south }, settings.GetSelectedTargetsForAgentUpgrade(null).Where(t => t.TargetName.StartsWith("IM TARGET")).Select(t => t.TargetId).OrderBy(i => i));
            }
        }

        [Fact]
        public void TheMasterConfigurationFileIsChosenAndTheInventorySettingsFileWritten()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().IMSettings;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Revision 9001 is dated a day before 9002, so 9002 is the latest.
                session.Save(new MasterConfigurationFile { Revision = 9001, DateCreated = DateTime.Today.AddDays(-1), FileContent = Encoding.UTF8.GetBytes("<InventorySettings Revision=\"9001\" />") });
                session.Save(new MasterConfigurationFile { Revision = 9002, DateCreated = DateTime.Today, FileContent = Encoding.UTF8.GetBytes("<InventorySettings Revision=\"9002\" />") });

                IMSettingsModel model = settings.GetIMSettings();
                model.EnableIBMPVUScanning = model.EnableIBMPVUVMWareScanning = false;
                // Choosing the selected-revision option pins the settings to 9001 instead of
                // following the latest.
                model.InventoryARLOptionState = (int)MasterConfigurationFileOptionStateEnum.SelectedRevision;
                model.SelectedInventoryARLVersion = 9001;
                settings.SaveIMSettings(model);

                IMSettingsModel saved = settings.GetIMSettings();
                // The settings stay on 9001 while the latest revision reads as 9002.
                Assert.Equal(new object[] { 9001, 9002 }, new object[] { saved.CurrentInventoryARLVersion, settings.GetLatestMasterConfigrationFileVersion() });
                // Because the pinned revision is older than the latest, a NewClientARLAvailable
                // notification is raised.
                Assert.Contains(saved.Notifications, n => n.Name == AlertTypeEnum.NewClientARLAvailable.ToString());
                // Each revision's stored bytes come back unchanged and are decoded as UTF-8.
                Assert.Equal(new[] { "<InventorySettings Revision=\"9001\" />", "<InventorySettings Revision=\"9002\" />" },
                    new[] { 9001, 9002 }.Select(r => Encoding.UTF8.GetString(settings.GetInventorySettingsFile(r))));
                // An unknown revision gives null, not an exception.
                Assert.Null(settings.GetInventorySettingsFile(987654));
                // The option states read as key and default text, 1 for latest and 2 for selected.
                Assert.Equal(new[] { "1 Latest revision", "2 Selected revision" }, settings.GetMasterConfigurationFileOptionStates().Select(o => o.MasterConfigurationFileOptionStateID + " " + o.DefaultValue));
            }
        }

        [Fact]
        public void FileScansAreSavedAndReadBackForEachPlatform()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The file scans are stored and read through the beacon policy logic directly,
                // without the settings service.
                var policyLogic = WebHost.Resolve<IBeaconPolicyLogic>();
                var model = new IMSettingsModel();
                model.InclusionSettings.WindowsFileScanOption = FileScanOption.Custom;
                model.InclusionSettings.WindowsDirectories = new List<WindowsDirectory> { new WindowsDirectory("C:\\Apps"), new WindowsDirectory("D:\\Tools") };
                model.InclusionSettings.UnixFileScanOption = FileScanOption.Everything;
                model.InclusionSettings.MacFileScanOption = FileScanOption.None;
                model.ExclusionSettings.MacFileScanOption = FileScanOption.Custom;
                model.ExclusionSettings.MacDirectories = new List<MacDirectory> { new MacDirectory("/tmp"), new MacDirectory("/private") };
                // Only the file scan parts of the model are stored here.
                new FileScanPersistence(policyLogic).Save(model);

                var read = new IMSettingsModel();
                // The retriever reads the stored per-platform properties and binds them into a
                // fresh model.
                new FileScanRetriever(policyLogic.GetPerPlatformIMProperties()).BindToModel(read);
                Assert.Equal(new[] { "C:\\Apps", "D:\\Tools" }, read.InclusionSettings.WindowsDirectories.Select(d => d.Name));
                Assert.Equal(new[] { FileScanOption.Custom, FileScanOption.Everything, FileScanOption.None }, new[] { read.InclusionSettings.WindowsFileScanOption, read.InclusionSettings.UnixFileScanOption, read.InclusionSettings.MacFileScanOption });
                Assert.Equal(new[] { "/tmp", "/private" }, read.ExclusionSettings.MacDirectories.Select(d => d.Name));
                // Windows exclusions were never set, so they read back as None.
                Assert.Equal(FileScanOption.None, read.ExclusionSettings.WindowsFileScanOption);
            }
        }

        [Fact]
        public void TheInventoryAgentsStatusListsTheComputersReportedSinceADate()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Two computers are stored so that one can fall inside the date window and one
                // outside it.
                int recent = SaveComputer(strategy, "AGENT-PC1"), old = SaveComputer(strategy, "AGENT-PC2");
                // The inventory dates are set on the objects in the session: today for one and two
                // years back for the other.
                session.GetObjectByKey<ComplianceComputer>(recent).InventoryDate = DateTime.Today;
                session.GetObjectByKey<ComplianceComputer>(old).InventoryDate = DateTime.Today.AddYears(-2);

                var status = WebHost.Resolve<ILogic>().InventoryAgentStatus;
                // With a cutoff one month back, only the computer inventoried today is listed.
                Assert.Equal(new[] { "AGENT-PC1" }, status.GetInventoryAgentStatus(DateTime.Today.AddMonths(-1)).Where(s => s.ComputerName.StartsWith("AGENT-PC")).Select(s => s.ComputerName));
                // With no date, both computers are listed.
                Assert.Equal(new[] { "AGENT-PC1", "AGENT-PC2" }, status.GetInventoryAgentStatus(null).Where(s => s.ComputerName.StartsWith("AGENT-PC")).Select(s => s.ComputerName));
            }
        }

        [Fact]
        public void TheDropDownsOfTheInventorySettingsAreFilled()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // A newer agent package is stored so the latest-version entry of the version
                // drop-down can be checked.
                session.Save(new AvailablePackage { AvailablePackageTypeID = 2, FullName = "agents/96.1/managesoft.rpm", Version = "96.1", Build = "1" });
                session.Save(new BeaconTarget { Name = "IM VISIBLE TARGET", Visible = true });
                // This target is visible but marked internal, and the virtual cluster server
                // drop-down must leave it out.
                session.Save(new BeaconTarget { Name = "IM INTERNAL TARGET", Internal = true, Visible = true });

                // The three upgrade modes are listed in this exact order.
                Assert.Equal(new[] { "Do not upgrade inventory agents", "Upgrade all inventory agents", "Upgrade inventory agents to approved versions" },
                    WebHost.Resolve<AgentUpgradeModeTypesLookupStrategy>().Lookup().Select(e => e.Value));
                // The entry's key is the bare version, and its label wraps that version in "Latest
                // version (...)".
                Assert.Contains(new KeyValuePair<object, string>("96.1", "Latest version (96.1)"), WebHost.Resolve<IMSettingsAgentUpgradeVersionsRangeLookupStrategy>().Lookup());
                // The beacon version list starts with the always-latest entry, which names the
                // newest version, and then lists the versions newest first.
                Assert.Equal(new[] { "Always use the latest version (21.0 (build 1100))", "21.0 (build 1100)", "20.0 (build 1000)" },
                    WebHost.Resolve<IMSettingsBeaconVersionsRangeLookupStrategy>().Lookup().Select(e => e.Value));
                var targets = WebHost.Resolve<IMSettingsVirtualClusterServerTargetsLookupStrategy>().Lookup().Select(e => e.Value).ToList();
                Assert.Contains("IM VISIBLE TARGET", targets);
                Assert.DoesNotContain("IM INTERNAL TARGET", targets);
                int latest = WebHost.Resolve<ILogic>().IMSettings.GetLatestMasterConfigrationFileVersion();
                // The master configuration file drop-down has keys 1 and 2, the same two option
                // states as above.
                Assert.Equal(new[] { 1, 2 }, WebHost.Resolve<IMSettingsMasterConfigurationFileSelectionRangeLookupStrategy>().Lookup().Select(e => (int)e.Key));
                // A strategy built directly on the settings service gives the same two entries as
                // the resolved one.
                Assert.Equal(2, new IMSettingsMasterConfigurationFileSelectionRangeLookupStrategy(WebHost.Resolve<IIMSettingsService>()).Lookup().Count);
            }
        }

        [Fact]
        public void EachPlatformsResolverGivesItsOwnDirectoriesForTheSameScan()
        {
            // These factory checks need no database, so no request is opened.
            var windows = new FileScanServiceFactory<WindowsDirectory>();
            var mac = new FileScanServiceFactory<MacDirectory>();
            var unix = new FileScanServiceFactory<UnixDirectory>();

            // For a scan of everything, each platform resolves to one root directory: the system
            // drive on Windows and "/" on Mac and Unix.
            Assert.Equal(new[] { "$(SystemDrive)\\", "/", "/" }, new[]
            {
                windows.GetIncludeDirectoryResolver().ApplyOption(FileScanOption.Everything, null).Single().Name,
                mac.GetIncludeDirectoryResolver().ApplyOption(FileScanOption.Everything, null).Single().Name,
                unix.GetIncludeDirectoryResolver().ApplyOption(FileScanOption.Everything, null).Single().Name
            });
            // The Windows exclusion resolver appends the Windows directory to the given entries
            // and joins them with ";".
            Assert.Equal("/opt;$(WinDirectory)", windows.GetExcludeDirectoryResolver().ConvertToFlattenedDirectories(
                windows.GetExcludeDirectoryResolver().AddDefaultDirectories(new[] { new WindowsDirectory("/opt") })));
            // The Unix exclusion resolver adds no default directory, so "/opt" stays alone.
            Assert.Equal("/opt", unix.GetExcludeDirectoryResolver().ConvertToFlattenedDirectories(
                unix.GetExcludeDirectoryResolver().AddDefaultDirectories(new[] { new UnixDirectory("/opt") })));
        }

        [Fact]
        public void InventorySettingsSavedAreReadBackUnchanged()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var settings = WebHost.Resolve<ILogic>().IMSettings;
                IMSettingsModel model = settings.GetIMSettings();
                model.EnableIBMPVUScanning = model.EnableIBMPVUVMWareScanning = false;
                model.BeaconDownloadInterval = 75;
                model.RunMissedEventStatus = true;
                model.SuccessReRunStatus = true;
                model.InclusionSettings.UnixFileScanOption = FileScanOption.Custom;
                // Custom Unix directories are stored together with the custom option that makes
                // them apply.
                model.InclusionSettings.UnixDirectories = new List<UnixDirectory> { new UnixDirectory("/usr/local"), new UnixDirectory("/opt") };
                settings.SaveIMSettings(model);

                IMSettingsModel saved = settings.GetIMSettings();
                // The directories keep their order, which gives "/usr/local;/opt" when joined.
                Assert.Equal(new object[] { 75, true, true, FileScanOption.Custom, "/usr/local;/opt" },
                    new object[] { saved.BeaconDownloadInterval, saved.RunMissedEventStatus, saved.SuccessReRunStatus, saved.InclusionSettings.UnixFileScanOption, string.Join(";", saved.InclusionSettings.UnixDirectories.Select(d => d.Name)) });
            }
        }

        /// <summary>
        /// Stores a new target, named as given and described by the lowercased name, and returns
        /// the key that the save sets on the edit model.
        /// </summary>
        private static int SaveTarget(string name)
        {
            var targets = WebHost.Resolve<ILogic>().Targets;
            TargetsEditModel target = targets.GetEmptyTargetForEdit();
            target.TargetName = name;
            target.TargetDesc = name.ToLowerInvariant();
            targets.SaveTarget(target);
            return target.TargetId;
        }

        private static int SaveComputer(ComputerEditPersistenceStrategy strategy, string name)
        {
            // The new computer starts from an empty model and gets its key only when it is saved.
            ComputerPropertiesModel computer = strategy.LoadEmpty(1);
            computer.Name = name;
            strategy.Save(computer);
            return computer.ComplianceComputerID;
        }
    }
}
