using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Services.Targets
{
    /// <summary>
    /// Service for Beacon Target Management
    /// </summary>
    public class TargetsService : LogicServiceBase<ITargetsService>, ITargetsService
    {
        private BeaconTargetPersistenceStrategy m_persistence;

        /// <summary>
        /// Construct TargetsService instance.
        /// </summary>
        public TargetsService(IComplianceDatabaseLayer databaseLayer, 
                              BeaconTargetPersistenceStrategy persistence)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            m_persistence = persistence;
        }

        /// <summary>
        /// Returns list of Beacon Target node along with their actual devices and site information
        /// </summary>
        public IEnumerable<TargetsListModel> GetTargetsList()
        {
            // Targets flagged Internal are never listed.
            return DatabaseLayer.Session.Query<TargetsListModel>().Where(tlm => !tlm.Internal);
        }

        /// <summary>
        /// To check if a particular target node is a part of any Beacon Rule
        /// </summary>
        /// <param name="id">Target Node id</param>
        /// <returns>Returns true if the target node is part of a Rule, else false</returns>
        public bool IsPartOfARule(int id)
        {
            // This collects the target ID from every rule-to-target mapping. The result is true
            // when any mapping references id.
            IQueryable<int> targetBeaconRuleDevicesMapping = Session.Query<BeaconRuleBeaconTargetMapping>().Select(targetId => targetId.BeaconTargetID);

            if (targetBeaconRuleDevicesMapping != null && targetBeaconRuleDevicesMapping.Contains(id))
            {
                return true;
            }

            return false;
        }

        #region Persistence Related Services

        /// <summary>
        /// Save target
        /// </summary>
        public void SaveTarget(TargetsEditModel target)
        {
            m_persistence.Save(target);
        }

        /// <summary>
        /// Delete Target Node
        /// </summary>
        /// <param name="id">Target Node id</param>
        public void DeleteTarget(int? id)
        {
            m_persistence.DeleteRecord(id);
        }

        public TargetsEditModel GetEmptyTargetForEdit()
        {
            return m_persistence.LoadEmpty(null);
        }

        public TargetsEditModel GetTargetForEdit(int? templateId, bool isCopy)
        {
            // A null templateId throws here, because Value is read without a check.
            TargetsEditModel target = m_persistence.Load(templateId.Value);

            // A copy keeps the template's other settings but clears the ID, name and description.
            if (isCopy)
            {
                target.TargetId = 0;
                target.TargetName = string.Empty;
                target.TargetDesc = string.Empty;
            }
            return target;
        }

        /// <summary>
        /// Check if target name already exists
        /// </summary>
        /// <returns>true if exists, false if otherwise</returns>
        public bool IsTargetNameExists(string targetName, int targetID)
        {
            // The comparison ignores case because both sides are upper-cased. targetID is
            // excluded, so a record keeps its own name without matching itself.
            int targets = Session.Query<BeaconTarget>().Where(x => x.Name.ToUpper() == targetName.ToUpper()
                                            && x.BeaconTargetID != targetID).Count();

            if (targets == 0)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Search device information
        /// </summary>
        /// <param name="searchText">Name, Site or Address</param>
        /// <returns>TargetsSearchModels</returns>
        public IEnumerable<TargetsSearchModel> SearchForDevice(string searchText)
        {
            IQueryable<TargetsSearchModel> Devices = Session.Query<TargetsSearchModel>().Select(device => device);

            // A null or empty searchText returns every device unfiltered.
            if (!String.IsNullOrEmpty(searchText))
            {
                string searchString = searchText.ToUpper();
                // The match is a case-insensitive substring on name, site or address, and any one
                // of them is enough.
                Devices = Devices.Where(x => (x.Name.ToUpper().Contains(searchString)) ||
                                        (x.Site.ToUpper().Contains(searchString)) ||
                                        (x.Address.ToUpper().Contains(searchString)));
            }

            return Devices;
        }

        /// <summary>
        /// Get Site Information
        /// </summary>
        /// <param name="siteList">Site IDs</param>
        /// <returns>list of site with their ids</returns>
        public IEnumerable<SiteModel> GetSites(string[] siteList)
        {
            IQueryable<SiteModel> Sites = Session.Query<SiteModel>().Select(site => site);

            if (siteList != null)
            {
                // This keeps only the sites whose ID is not in siteList, comparing IDs as strings.
                // A null list returns all sites.
                Sites = Sites.Where(st => !siteList.Contains(st.SiteID.ToString()));
            }

            return Sites;
        }

        /// <summary>
        /// Get Subnet Information
        /// </summary>
        /// <param name="subnetList">Subnet IDs</param>
        /// <returns>list of subnets with their ids</returns>
        public IEnumerable<SubnetModel> GetSubnets(string[] subnetList)
        {
            IQueryable<SubnetModel> Subnets = Session.Query<SubnetModel>().Select(subnet => subnet);

            if (subnetList != null)
            {
                // This keeps only the subnets whose ID is not in subnetList, comparing IDs as
                // strings. A null list returns all subnets.
                Subnets = Subnets.Where(st => !subnetList.Contains(st.SubnetID.ToString()));
            }

            return Subnets;
        }
    }
}
