/*
 * Declares site and subnet management. It lists sites and subnets, saves subnets singly or in
 * bulk, and deletes by integer ID. It also fetches by sets of IDs, runs existence checks, returns
 * a subnet status list and builds a tree-grid view of sites.
 */
using Welrotec.Beacon.Data;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using NodaTime;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.Sites
{
    public interface ISitesService : ILogicService
    {
        IEnumerable<SiteModel> GetSites();

        IEnumerable<SubnetModel> GetSubnets();

        void SaveSite(SiteModel site);

        void SaveSubnet(SubnetModel subnet);

        void SaveSubnets(IEnumerable<SubnetModel> subnets);

        void DeleteSite(int siteId);

        void DeleteSubnet(int subnetId);

        NameIDInfoI18NCollection GetSubnetsStatusList();

        IEnumerable<SiteModel> GetSitesbySiteID(IEnumerable<int> siteIds);

        IEnumerable<SubnetModel> GetSubnetsbySubnetIds(IEnumerable<int> subnetIds);

        bool SubnetIPExists(SubnetModel model);

        bool SiteNameExists(string siteName, int siteId);

        /// <summary>
        /// addingToId is a string, unlike the integer site and subnet IDs used by every other
        /// method here.
        /// </summary>
        IEnumerable<SitesSubnetsTreeGridModel> GetAllSites(string addingToId);
    }
}
