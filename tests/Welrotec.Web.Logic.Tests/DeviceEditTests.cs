/*
 * Integration tests drive the device service and its persistence strategy against the database
 * session, inside requests opened for the admin login. The first test builds a site with a subnet,
 * two devices, a listener tree and task status rows. It then checks listing, site matching, tree
 * parenting and discovered-by details, and opens a second request so the edit page is loaded anew.
 * The second test creates, reloads, updates and deletes devices through the strategy. One of those
 * devices is linked to inventory rows by an external detail, so its hardware and software evidence
 * can be read back and seen to go with it.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.Inventory;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class DeviceEditTests
    {
        [Fact]
        public void DevicesAreListedWithTheirOracleTreeAndWhatDiscoveredThem()
        {
            // Declared outside the first request so that the device created there can be loaded
            // again by key in the second request.
            int deviceID;
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var site = new Site { Name = "Device Tests Site", Enabled = true };
                session.Save(site);
                session.Save(new SiteSubnet { IPSubnet = "10.77.0.0", IPSubnetBits = 16, SiteID = site.SiteID, Enabled = true });
                var devices = WebHost.Resolve<ILogic>().Devices;

                DevicePropertiesModel inSite = devices.GetEmptyDeviceForEdit();
                inSite.DeviceName = "LIST-DEV1";
                inSite.IpAddress = "10.77.1.5";
                // Listeners is given a fresh change set before entries are added; the listener
                // goes in before the service, and the tree check below expects the service node to
                // hang under the listener node.
                inSite.Listeners = new ListChanges<string, DeviceTreeModel>();
                inSite.Listeners.Added.Add(new DeviceTreeModel { IsListener = true, NodeTypeName = "Listener", TreeName = "LISTENER", ListenerPort = 1521, Version = "19c" });
                inSite.Listeners.Added.Add(new DeviceTreeModel { NodeTypeName = "Service", TreeName = "ORCL", ListenerPort = 1521 });
                devices.SaveDevice(inSite);
                DevicePropertiesModel unidentified = devices.GetEmptyDeviceForEdit();
                unidentified.DeviceName = "LIST-DEV2";
                unidentified.IpAddress = "192.168.77.5";
                devices.SaveDevice(unidentified);

                // The status row below reads BeaconUID and BeaconRuleID from these two objects, so
                // they are saved first to give the rule its key.
                var beacon = new GalveTix.Compliance.Database.API.Beacon { BeaconUID = Guid.NewGuid(), BeaconName = "Device Tests Beacon" };
                var rule = new BeaconRule { RuleName = "Device Tests Rule", Internal = true };
                session.Save(beacon);
                session.Save(rule);
                // This status row is what links the device to the beacon and rule for
                // GetDiscoveredByDetails; the unidentified device has no such row, so its details
                // come back empty.
                session.Save(new DiscoveredDeviceTaskStatus { DeviceID = inSite.DeviceID, TaskTypeID = 4, Success = true, StartDateTime = new DateTime(2026, 3, 1), BeaconUIDNullable = beacon.BeaconUID, BeaconRuleIDNullable = rule.BeaconRuleID });

                Assert.Equal("Device Tests Site", devices.GetAllDevices().Single(d => d.DeviceID == inSite.DeviceID).Site);
                Assert.Contains(devices.GetAllDevices(), d => d.DeviceID == unidentified.DeviceID);
                // Filtering on the LIST-DEV prefix keeps devices from other tests out, so only
                // LIST-DEV2, which no subnet covers, is expected.
                Assert.Equal(new[] { "LIST-DEV2" }, devices.GetAllUnidentifiedDevices().Where(d => d.DeviceName.StartsWith("LIST-DEV")).Select(d => d.DeviceName));
                // The tree is turned into an array once so that both the node order and the parent
                // link between its two nodes can be checked on the same result.
                DeviceTreeModel[] tree = devices.GetDeviceTreeModel(inSite.DeviceID, null, true).ToArray();
                Assert.Equal(new[] { "LISTENER", "ORCL" }, tree.Select(n => n.TreeName));
                Assert.Equal(tree[0].ID, tree[1].ParentID);
                DeviceDiscoveredByDetails discoveredBy = devices.GetDiscoveredByDetails(inSite.DeviceID).Single();
                Assert.Equal(new[] { "Device Tests Beacon", "Device Tests Rule" }, new[] { discoveredBy.BeaconName, discoveredBy.RuleName });
                Assert.Empty(devices.GetDiscoveredByDetails(unidentified.DeviceID));
                // Loading the device for edit between two reads checks that the discovered-by
                // details come back the same after that load.
                devices.GetDeviceForEdit(inSite.DeviceID);
                Assert.Equal("Device Tests Rule", devices.GetDiscoveredByDetails(inSite.DeviceID).Single().RuleName);
                // The persistence strategy is also asked for the same details directly and must
                // agree with the service.
                Assert.Equal("Device Tests Rule", WebHost.Resolve<DevicePersistenceStrategy>().GetDiscoveredByDetails(inSite.DeviceID).Single().RuleName);
                // The beacon test helpers save a target that includes names matching LIST-DEV1*,
                // an action and a rule that joins them; the rule's ID feeds a second status row
                // with another task type and a later start time.
                BeaconTests.SaveTarget("DEVICE TESTS TARGET", BeaconTests.Section(ItemSelectionType.Name, "LIST-DEV1*", ItemSelection.Include));
                BeaconTests.SaveAction("DEVICE TESTS ACTION", "5050");
                int covering = BeaconTests.SaveRule("DEVICE TESTS COVERING RULE", "DEVICE TESTS TARGET", "DEVICE TESTS ACTION", true).RuleID;
                session.Save(new DiscoveredDeviceTaskStatus { DeviceID = inSite.DeviceID, TaskTypeID = 3, Success = true, StartDateTime = new DateTime(2026, 3, 2), BeaconUIDNullable = beacon.BeaconUID, BeaconRuleIDNullable = covering });
                // Copied out of the request so the next request can load the device by its key.
                deviceID = inSite.DeviceID;
            }
            // The device's edit page, as a request of its own loads it.
            using (WebHost.BeginRequest("admin"))
            {
                DeviceProperties_Status status = WebHost.Resolve<ILogic>().Devices.GetDeviceForEdit(deviceID).DeviceStatus;
                // Rules is expected to hold only the rule saved through the helpers with a target
                // on LIST-DEV1*, and not the internal rule saved straight to the session.
                Assert.Equal(new[] { "DEVICE TESTS COVERING RULE" }, status.Rules);
                // The two status rows differ in task type, and each surfaces as the last
                // successful rule of a different section of the status: the first row in
                // AdoptionDetails, the second in HardwareSoftwareDetails.
                Assert.Equal(new[] { "Device Tests Rule", "DEVICE TESTS COVERING RULE" }, new[] { status.AdoptionDetails.LastSuccessRule, status.HardwareSoftwareDetails.LastSuccessRule });
            }
        }

        [Fact]
        public void ADeviceIsCreatedLoadedUpdatedAndDeletedWithItsEvidence()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var logic = WebHost.Resolve<ILogic>();
                string imConnection = DatabaseConnectionHelper.GetIMConnectionString();
                // The feed for the inventory connection string is created only when the lookup
                // returns null, so the test can run again against the same database; the lookup
                // then yields a nullable ID that is read with Value.
                if (logic.DataInputs.GetFeedByConnectionString("GalveTix", imConnection) == null)
                {
                    session.Save(new ComplianceConnection { ConnectionType = "GalveTix", ConnectionString = imConnection, Enabled = true });
                }
                int feedID = logic.DataInputs.GetFeedByConnectionString("GalveTix", imConnection).Value;
                var strategy = WebHost.Resolve<DevicePersistenceStrategy>();

                // LoadEmpty fills defaults before any field is set, such as the virtualization
                // product checked next.
                DevicePropertiesModel device = strategy.LoadEmpty();
                Assert.Equal("VMware vCenter / ESX", device.AdvancedVirtualization.VirtualizationProduct.Value);
                device.DeviceName = "EDIT-DEV1";
                device.DomainName = "tests";
                strategy.Save(device);
                // A second device is saved so that updating and deleting the first can be seen to
                // leave it alone.
                DevicePropertiesModel other = strategy.LoadEmpty();
                other.DeviceName = "EDIT-DEV2";
                strategy.Save(other);
                // The external detail ties the device to inventory computer 7701 through the feed;
                // the loaded model's ReportedOn computer and the evidence queries both reach that
                // computer by this ID.
                session.Save(new DiscoveredDeviceExternalDetail { DeviceID = device.DeviceID, FeedID = feedID, ExternalID = 7701 });
                // The inventory manager's rows, as its agents report them.
                session.Save(new InventoryComputer { ComputerID = 7701, HardwareReportDate = new DateTime(2026, 4, 1) });
                // One hardware object and one installed software row for computer 7701 are what
                // the evidence queries later return by name.
                session.Save(new InventoryHardwareObject { ComputerID = 7701, ClassName = "Win32_Processor", Name = "CPU0" });
                session.Save(new InventoryInstalledSoftware { ComputerID = 7701, Publisher = "Oracle", Name = "Database", Version = "19" });

                // The device is reloaded before editing so the model saved next carries its stored
                // state along with the new DNS name.
                DevicePropertiesModel loaded = strategy.Load(device.DeviceID);
                loaded.DnsFullName = "edit-dev1.tests";
                strategy.Save(loaded);

                // The evidence checks run on the model loaded after the inventory rows were
                // written, so it sees the evidence link.
                Assert.True(loaded.IsEvidenceAccessible);
                Assert.Equal(7701, loaded.ReportedOn.ComputerID);
                Assert.Equal("edit-dev1.tests", strategy.Load(device.DeviceID).DnsFullName);
                Assert.Equal("EDIT-DEV2", strategy.Load(other.DeviceID).DeviceName);
                Assert.Equal(new[] { "CPU0" }, logic.Devices.GetEvidenceHardware(7701).Select(e => e.Name));
                Assert.Equal(new[] { "Database" }, logic.Devices.GetEvidenceSoftware(7701).Select(e => e.Name));

                // The two devices are removed by two routes, the service's bulk delete and the
                // strategy's single delete, and the check that follows covers both.
                logic.Devices.DeleteDevices(new[] { device.DeviceID });
                strategy.Delete(other.DeviceID);

                Assert.DoesNotContain(logic.Devices.GetAllDevices(), d => d.DeviceName.StartsWith("EDIT-DEV"));
                // Deleting the device is expected to leave no hardware evidence readable for
                // computer 7701.
                Assert.Empty(logic.Devices.GetEvidenceHardware(7701));
            }
        }
    }
}
