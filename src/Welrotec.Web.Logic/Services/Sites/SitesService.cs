/*
 * Exposes sites and subnets for reading, saving and deleting. Reads are queries on the database
 * session from the base class, and saves and deletes go to the two persistence strategies given to
 * the constructor. Duplicate checks for a subnet address or a site name run as Any queries. The
 * tree-grid read points the grid's query at a database table function. The arguments for that
 * function are only worked out when the grid calls back with its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Services.Sites
{
    /// <summary>
    /// Service for Sites/Subnets Management
    /// </summary>
    public class SitesService : LogicServiceBase<ISitesService>, ISitesService
    {
        /// <summary>
        /// Both strategies are set once in the constructor and used by every save and delete below.
        /// </summary>
        private SitePersistenceStrategy m_SitePersistence;
        private SubnetPersistenceStrategy m_SubnetPersistence;

        public SitesService(IComplianceDatabaseLayer databaseLayer,
            SitePersistenceStrategy sites,
            SubnetPersistenceStrategy subnets): base(databaseLayer)
        {
            // Both strategies are checked before they are stored, because the save and delete
            // methods call them with no further check.
            Ensure.ArgumentNotNull("sites", sites);
            Ensure.ArgumentNotNull("subnets", subnets);

            m_SitePersistence = sites;
            m_SubnetPersistence = subnets;
        }

        /// <summary>
        /// Get List of Sites
        /// </summary>
        /// <returns>List of Sites</returns>
        public IEnumerable<SiteModel> GetSites()
        {
            return Session.Query<SiteModel>();
        }

        /// <summary>
        /// Get List of Subnets
        /// </summary>
        /// <returns>List of Subnets</returns>
        public IEnumerable<SubnetModel> GetSubnets()
        {
            return Session.Query<SubnetModel>();
        }

        /// <summary>
        /// Save site
        /// </summary>
        /// <param name="site">Site to save/updated</param>
        public void SaveSite(SiteModel site)
        {
            m_SitePersistence.Save(site);
        }

        /// <summary>
        /// Save Subnet
        /// </summary>
        public void SaveSubnet(SubnetModel subnet)
        {
            m_SubnetPersistence.Save(subnet);
        }

        /// <summary>
        /// Save List of Subnets
        /// </summary>
        public void SaveSubnets(IEnumerable<SubnetModel> subnets)
        {
            // Each subnet gets its own Save call, in the order the sequence is enumerated, so an
            // empty sequence saves nothing.
            foreach (var subnet in subnets)
            {
                m_SubnetPersistence.Save(subnet);
            }
        }

        /// <summary>
        /// Delete Site
        /// </summary>
        public void DeleteSite(int siteId)
        {
           m_SitePersistence.Delete(siteId);
        }

        /// <summary>
        /// Delete Subnet
        /// </summary>
        public void DeleteSubnet(int subnetId)
        {
            m_SubnetPersistence.Delete(subnetId);
        }

        /// <summary>
        /// Get Subnets Status List
        /// </summary>
        public NameIDInfoI18NCollection GetSubnetsStatusList()
        {
            // Each entry pairs the enum value cast to int with a fixed English key and the
            // matching localized resource text.
            var statusList = new NameIDInfoI18NCollection();
            statusList.Add(new NameIDInfoI18N((int)ADSubnetStatus.Enabled, "Enabled", Properties.Resources.Sites_Enabled));
            statusList.Add(new NameIDInfoI18N((int)ADSubnetStatus.Disabled, "Disabled", Properties.Resources.Sites_Disabled));

            return statusList;
        }

        /// <summary>
        /// Get Sites by Site IDs
        /// </summary>
        public IEnumerable<SiteModel> GetSitesbySiteID(IEnumerable<int> siteIds)
        {
            // The Where is added to the query without running it. A site is returned only when its
            // SiteID is in siteIds, so an empty siteIds gives no sites.
            return Session.Query<SiteModel>().Where(s => siteIds.Contains(s.SiteID));
        }

        /// <summary>
        /// Get Subnets by Subnet IDs
        /// </summary>
        public IEnumerable<SubnetModel> GetSubnetsbySubnetIds(IEnumerable<int> subnetIds)
        {
            return Session.Query<SubnetModel>().Where(s => subnetIds.Contains(s.SubnetID));
        }

        public bool SubnetIPExists(SubnetModel model)
        {
            return Session.Query<SubnetModel>().Any(subnet => subnet.SubnetIP.Trim() == model.SubnetIP.Trim() && subnet.SubnetBits == model.SubnetBits && subnet.SubnetID != model.SubnetID && subnet.SiteID == model.SiteID);
        }

        public Boolean SiteNameExists(string siteName, int siteId)
        {
            // Only the stored name is uppercased, so a siteName containing lowercase letters never
            // matches.
            return Session.Query<SiteModel>().Any(site => site.SiteName.ToUpper() == siteName && site.SiteID != siteId);
        }

        /// <summary>
        /// Get All Sites
        /// </summary>
        public IEnumerable<SitesSubnetsTreeGridModel> GetAllSites(string addingToId)
        {
            var retVal = new GridQueryable<SitesSubnetsTreeGridModel>(
                Session.Query<SitesSubnetsTreeGridModel>(), 
                (wrapper, sites) =>
                {
                    // The expanded grid ids become XML, and an empty list stands in when the grid
                    // has none.
                    string extraId = Conversion.ToXml(wrapper.ExpandedIds != null ? wrapper.ExpandedIds.Cast<String>() : new List<string>());
                    // The callback hands back the query unchanged, so its effect is this session
                    // override. The function receives 1 or 0 for tree mode, addingToId and the XML
                    // of expanded ids.
                    Session.OverrideTableName<SitesSubnetsTreeGridModel>(
                        "dbo.TreeGrid_SiteSubnet({0}, {1}, {2})",
                        wrapper.IsTree ? 1 : 0, addingToId, new XpoXmlValue(extraId));

                    return sites;
                });

            return retVal;
        }
    }
}
