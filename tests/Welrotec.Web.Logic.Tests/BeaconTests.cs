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
        [Fact]
        public void BeaconsAreCreatedSavedAndDeletedThroughTheirStrategyWithTheirHistory()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<BeaconPersistenceStrategy>();
                var beacons = WebHost.Resolve<ILogic>().Beacon;
                int revision = Revision();
                var north = NewBeacon("BEACONS NORTH", Guid.Empty);
                strategy.Save(north);
                var south = NewBeacon("BEACONS SOUTH", north.Overview.BeaconUID);
                strategy.Save(south);

                var loaded = beacons.GetBeaconById(south.BeaconId);
                loaded.Overview.BeaconDesc = "Second floor";
                beacons.SaveBeacon(loaded);
                strategy.Delete(north.BeaconId);

                var saved = strategy.Load(south.BeaconId);
                Assert.Equal(new object[] { "Second floor", north.Overview.BeaconUID, "Not reported", "No policy" },
                    new object[] { saved.Overview.BeaconDesc, saved.Overview.ParentUID, saved.Overview.VersionDetails, saved.Overview.PolicyStatus });
                Assert.Equal("21.0.1100", loaded.Overview.BeaconLatestVersion);
                var row = beacons.GetBeacons().Single(b => b.BeaconID == south.BeaconId); Assert.Equal("Not yet reported", row.BeaconStatus);
                Assert.DoesNotContain(beacons.GetBeacons(), b => b.BeaconID == north.BeaconId);
                Assert.True(Revision() >= revision + 4);
                Assert.Equal(10, beacons.GetBeaconHistory(south.BeaconId).Count());
            }
        }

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
                Assert.Equal(new[] { "10.62.0.0" }, beacons.GetAssignedBeaconSubnets(beaconID, null, "lab").Select(s => s.SubnetIP));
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
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new BeaconPropertyValue { BeaconID = parent.BeaconID, KeyName = "FolderStatisticsFileCount", Value = "3" });
                session.Save(new BeaconPropertyValue { BeaconID = child.BeaconID, KeyName = "FolderStatisticsFileCount", Value = "4" });
                session.Save(new BeaconPropertyValue { BeaconID = child.BeaconID, KeyName = "FolderStatisticsMaxAge", Value = "600" });

                string xml = Encoding.UTF8.GetString(beacons.GetBeaconConfigurationXml(child.BeaconUID, parent.BeaconUID.ToString()));
                var widget = beacons.GetBeaconPropertyValuesForAllBeacons();

                Assert.Contains("BeaconName=\"BEACONS SPOKE\"", xml);
                Assert.Contains("BeaconName=\"BEACONS HUB\"", xml);
                Assert.Equal(new[] { "FolderStatisticsFileCount", "FolderStatisticsMaxAge" }, beacons.GetBeaconPropertyValues(child.BeaconID).Select(p => p.KeyName));
                Assert.Equal(new object[] { 7, 600L }, new object[] { widget.TotalFilesWaiting, widget.OldestPending });
                Assert.Equal(BeaconExistence.ExistsInTenant, beacons.BeaconUIDExists(child.BeaconUID));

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
                Type type = typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services.Sites.BeaconRangeLookupStrategy", true);
                var lookup = (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(type);

                var values = lookup.Lookup();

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

                Assert.Equal("Use the latest version (21.0 (build 1100))", modes.Single(m => (int)m.Key == BeaconUpgradeMode.UPGRADE_TO_LATEST).Value);
                Assert.Equal("Do not upgrade", modes.Single(m => (int)m.Key == BeaconUpgradeMode.DO_NOT_UPGRADE).Value);
                Assert.Equal(new[] { "21.0 (build 1100)", "20.0 (build 1000)" }, versions.Select(v => v.Value));
            }
        }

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
            return WebHost.Resolve<IComplianceDatabaseLayer>().BeaconPolicy.GetAll().Single().RevisionNumber;
        }
    }
}
