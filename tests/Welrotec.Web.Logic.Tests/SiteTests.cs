/*
 * Tests of the sites service, each inside one admin request. One test saves sites and subnets,
 * reads them through several lookups, clears a subnet's beacon and deletes. The other checks that
 * clash checks on names and addresses report other records and ignore the item's own. The save
 * calls fill in SiteID and SubnetID on the models passed, and later steps read those ids back from
 * the same objects.
 */
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class SiteTests
    {
        [Fact]
        public void SitesAndSubnetsAreSavedListedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var sites = WebHost.Resolve<ILogic>().Sites;
                // AutoPopulated is set on this site, yet the listed site is expected to report it
                // false.
                var leeds = new SiteModel { SiteName = "SITES LEEDS", IsEnabled = true, AutoPopulated = true };
                var york = new SiteModel { SiteName = "SITES YORK", IsEnabled = true };
                sites.SaveSite(leeds);
                sites.SaveSite(york);
                // SiteID is taken from the saved site, so each site must be saved before its
                // subnets are built.
                var office = new SubnetModel { SubnetIP = "10.20.0.0", SubnetBits = 16, SiteID = leeds.SiteID, IsEnabled = true, BeaconID = 7 };
                var lab = new SubnetModel { SubnetIP = "10.30.0.0", SubnetBits = 24, SiteID = york.SiteID, AutoPopulated = true };
                sites.SaveSubnets(new[] { office, lab });

                Assert.Equal(new[] { "SITES LEEDS", "SITES YORK" }, sites.GetSitesbySiteID(new[] { leeds.SiteID, york.SiteID }).Select(s => s.SiteName));
                Assert.False(sites.GetSites().Single(s => s.SiteID == leeds.SiteID).AutoPopulated);
                Assert.Equal(7, sites.GetSubnetsbySubnetIds(new[] { office.SubnetID }).Single().BeaconID);
                Assert.Contains(sites.GetAllSites(null), n => n.TreeParentKey == "S" + york.SiteID && n.TreeName == "10.30.0.0/24");
                Assert.Equal(2, sites.GetSubnetsStatusList().Count);

                // Setting BeaconID to null and saving is expected to clear the stored beacon, as
                // checked below.
                office.BeaconID = null;
                sites.SaveSubnet(office);
                sites.DeleteSubnet(lab.SubnetID);
                // York goes first, after its only subnet has been deleted.
                sites.DeleteSite(york.SiteID);

                Assert.Null(sites.GetSubnets().Single(s => s.SubnetID == office.SubnetID).BeaconID);
                Assert.DoesNotContain(sites.GetSubnets(), s => s.SubnetID == lab.SubnetID);
                Assert.DoesNotContain(sites.GetSites(), s => s.SiteID == york.SiteID);
                // The subnets' key to their site takes a deleted site's subnets with it.
                sites.DeleteSite(leeds.SiteID);
                Assert.DoesNotContain(sites.GetSubnets(), s => s.SubnetID == office.SubnetID);
            }
        }

        [Fact]
        public void ANameOrAddressHeldByAnotherSiteOrSubnetIsReportedAndItsOwnIsNot()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var sites = WebHost.Resolve<ILogic>().Sites;
                var site = new SiteModel { SiteName = "SITES HULL", IsEnabled = true };
                sites.SaveSite(site);
                var subnet = new SubnetModel { SubnetIP = "10.40.0.0", SubnetBits = 16, SiteID = site.SiteID, IsEnabled = true };
                sites.SaveSubnet(subnet);

                // With 0 as the id to leave out, the saved site counts as a clash. With the site's
                // own id, it does not.
                Assert.True(sites.SiteNameExists("SITES HULL", 0));
                Assert.False(sites.SiteNameExists("SITES HULL", site.SiteID));
                Assert.True(sites.SubnetIPExists(new SubnetModel { SubnetIP = " 10.40.0.0", SubnetBits = 16, SiteID = site.SiteID }));
                // The saved subnet is matched only by its own record, so it reports no clash.
                Assert.False(sites.SubnetIPExists(subnet));
            }
        }
    }
}
