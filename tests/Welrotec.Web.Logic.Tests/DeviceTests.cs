/*
 * Integration tests cover clusters, the device drop-down lookups and the device access rights. The
 * cluster test saves two computers as hosts, builds clusters through their persistence strategy
 * with host change sets, and reads the join rows back from the session. The lookup test resolves
 * four range strategies, checks which values each leaves out, and checks that task statuses come
 * sorted by their display text. The rights test uses the Granted helper imported from
 * AccessRightTestData on two access rights at two privilege levels.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Cluster;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Devices;
using Xunit;
using static Welrotec.Web.Logic.Tests.AccessRightTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void ClustersAreCreatedLoadedAndUpdatedWithTheirHosts()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var hostA = new ComplianceComputer { ComputerName = "cluster-host-a" };
                var hostB = new ComplianceComputer { ComputerName = "cluster-host-b" };
                // The hosts are saved first so that their ComplianceComputerID values exist before
                // they go into the cluster's host changes.
                session.Save(hostA);
                session.Save(hostB);
                var clusters = WebHost.Resolve<ClusterPersistenceStrategy>();

                ClusterEditModel cluster = clusters.LoadEmpty();
                cluster.Name = "Cluster Tests A";
                cluster.Hosts.Added.Add(hostA.ComplianceComputerID);
                cluster.Hosts.Added.Add(hostB.ComplianceComputerID);
                clusters.Save(cluster);
                // A second cluster is saved so that updating the first can be seen to leave it
                // unchanged.
                ClusterEditModel other = clusters.LoadEmpty();
                other.Name = "Cluster Tests B";
                clusters.Save(other);

                // On the reload, Removed takes out host A while host B, added earlier, stays, so
                // exactly one join row should be left for the cluster.
                ClusterEditModel loaded = clusters.Load(cluster.Id);
                loaded.Domain = "tests.example";
                loaded.Hosts.Removed.Add(hostA.ComplianceComputerID);
                clusters.Save(loaded);

                // The model from LoadEmpty that was saved, not a reload, is expected to carry the
                // manually entered source type.
                Assert.Equal((int)SourceType.ManuallyEntered, cluster.InventorySourceTypeID);
                Assert.Equal("tests.example", clusters.Load(cluster.Id).Domain);
                Assert.Equal("Cluster Tests B", clusters.Load(other.Id).Name);
                // The join rows are read from the session directly, apart from the strategy's own
                // loading.
                Assert.Equal(new[] { hostB.ComplianceComputerID },
                    session.Query<ClusterComputer>().Where(c => c.ClusterID == cluster.Id).Select(c => c.ComplianceComputerID).ToArray());
            }
        }

        [Fact]
        public void TheDeviceDropDownsLeaveOutTheValuesTheyDoNotOffer()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The keys come back as objects and are cast to int or to the enum, so each
                // lookup's values can be compared with the expected ones.
                var adoption = WebHost.Resolve<DeviceAdoptionCustomRangeLookupStrategy>().Lookup().Select(v => (int)v.Key).ToArray();
                var remoteInventory = WebHost.Resolve<DeviceRemoteInventoryCustomRangeLookupStrategy>().Lookup().Select(v => (RuleInventoryActionSummary)v.Key);
                var oracleInventory = WebHost.Resolve<DeviceOracleInventoryCustomRangeLookupStrategy>().Lookup().Select(v => (int)v.Key);
                var taskStatuses = WebHost.Resolve<DeviceRemoteTaskStatusCustomRangeLookupStrategy>().Lookup();

                Assert.Equal(new[] { (int)RuleInventoryActionSummary.Any_Rule_Remote_Inventory_Activity, (int)RuleInventoryActionSummary.Any_Rule_Remote_Inventory_Activity_Detailed }, adoption);
                Assert.DoesNotContain(RuleInventoryActionSummary.Any_Rule_Remote_Inventory_Activity, remoteInventory);
                Assert.Contains(RuleInventoryActionSummary.Devices, remoteInventory);
                // The inventory lookup must offer no key from 10 to 12 inclusive.
                Assert.DoesNotContain(oracleInventory, v => v >= 10 && v <= 12);
                Assert.Contains(taskStatuses, s => (TaskStatus.TaskType)s.Key == TaskStatus.TaskType.Adoption);
                Assert.DoesNotContain(taskStatuses, s => (TaskStatus.TaskType)s.Key == TaskStatus.TaskType.Remote_Inventory_ISO_Reader);
                // The display texts must already be in current-culture order: a sorted copy is
                // compared with the sequence as returned.
                Assert.Equal(taskStatuses.Select(s => s.Value).OrderBy(v => v, System.StringComparer.CurrentCulture), taskStatuses.Select(s => s.Value));
            }
        }

        [Fact]
        public void TheDeviceRightsGrantTheDeviceAndInventoryFeatures()
        {
            AccessRight device = new DeviceAccessRight().GetAccessRight();
            AccessRight discoveryDevice = new DiscoveryDeviceAccessRight().GetAccessRight();

            // Granted returns the feature names in order, so the read-only level of the device
            // right must give exactly the list and read features.
            Assert.Equal(new[] { "EntComputers_list", "EntComputers_read" }, Granted(device, PrivilegeType.ReadOnly));
            Assert.Contains("CMInventory_execute", Granted(device, PrivilegeType.Private));
            Assert.Equal(new[] { "CMDiscDevices_list", "CMDiscDevices_read" }, Granted(discoveryDevice, PrivilegeType.ReadOnly));
            // For the private level of the discovery right only the number of features, five, is
            // pinned, not their names.
            Assert.Equal(5, Granted(discoveryDevice, PrivilegeType.Private).Length);
        }
    }
}
