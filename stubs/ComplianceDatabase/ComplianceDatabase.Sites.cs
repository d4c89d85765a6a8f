// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and table function of the sites and their subnets, and the subnets' key to their site.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterSites()
        {
            XpoSession.RegisterView(session => session.Query<Site>().OrderBy(s => s.Name).ToList().Select(s => new SiteModel
            {
                SiteID = s.SiteID,
                SiteName = s.Name,
                IsEnabled = s.Enabled,
                AutoPopulated = s.AutoPopulated
            }));
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, int> beacons = session.Query<BeaconSiteSubnetMapping>().ToList().GroupBy(m => m.SubnetID).ToDictionary(g => g.Key, g => g.First().BeaconID);
                Dictionary<int, string> siteNames = session.Query<Site>().ToList().ToDictionary(s => s.SiteID, s => s.Name);
                return session.Query<SiteSubnet>().OrderBy(s => s.SubnetID).ToList().Select(s => new SubnetModel
                {
                    SubnetID = s.SubnetID,
                    SubnetIP = s.IPSubnet,
                    SubnetBits = s.IPSubnetBits,
                    SubnetAddress = s.IPSubnet + "/" + s.IPSubnetBits,
                    SiteID = s.SiteID,
                    SiteName = siteNames.ContainsKey(s.SiteID) ? siteNames[s.SiteID] : null,
                    IsEnabled = s.Enabled,
                    AutoPopulated = s.AutoPopulated,
                    BeaconID = beacons.ContainsKey(s.SubnetID) ? (int?)beacons[s.SubnetID] : null
                });
            });
            // The subnets' key to their site cascades: a site's subnets are deleted with it.
            XpoSession.RegisterDelete<Site>((session, site) =>
            {
                foreach (SiteSubnet subnet in session.Query<SiteSubnet>().Where(s => s.SiteID == site.SiteID).ToList())
                {
                    session.Delete(subnet);
                }
            });
            // Each site, and under it its subnets ("address/bits"); the stand-in keeps no state of the grid's opened
            // nodes, so the tree holds every row.
            XpoSession.RegisterTableFunction("dbo.TreeGrid_SiteSubnet", (session, args) =>
            {
                ILookup<int, SiteSubnet> subnets = session.Query<SiteSubnet>().ToList().ToLookup(s => s.SiteID);
                return session.Query<Site>().OrderBy(s => s.Name).ToList().SelectMany(site =>
                    new[] { new SitesSubnetsTreeGridModel { TreeKey = "S" + site.SiteID, TreeName = site.Name } }
                    .Concat(subnets[site.SiteID].OrderBy(s => s.IPSubnet).Select(s => new SitesSubnetsTreeGridModel
                    {
                        TreeKey = "N" + s.SubnetID,
                        TreeParentKey = "S" + site.SiteID,
                        TreeName = s.IPSubnet + "/" + s.IPSubnetBits
                    }))).ToList();
            });
        }
    }
}
