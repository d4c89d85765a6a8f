using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;

using Welrotec.Beacon.Data;
using Welrotec.Beacon.Data.OnPremise;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Broker;
using Welrotec.Broker.Connections;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.IMSettings;
using Welrotec.Web.Logic.Services.Sites;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database;
using GalveTix.Database.Xpo;
namespace Welrotec.Web.Logic.Services.Beacons
{
    using Beacon = GalveTix.Compliance.Database.API.Beacon;

    /// <summary>
    /// This service implements the necessary methods for maintenance
    /// and execution of customer Beacons.
    /// </summary>
    public class BeaconService : LogicServiceBase<IBeaconService>, IBeaconService
    {
        private readonly ISitesService m_SitesService;

        private readonly BeaconPersistenceStrategy m_persistence;        

        private readonly ISystemSettingsService m_systemSettings;

        private readonly IIMSettingsService m_imSettings;

        private readonly IBeaconPolicyLogic m_BeaconPolicyLogic;

        //Set the log class
        private static readonly ILogger log = LogManager.GetLogger<BeaconService>();

        /// <summary>
        /// Creates an instance of this service.
        /// </summary>
        /// <param name="databaseLayer">The instance of <see cref="IComplianceDatabaseLayer"/> to be used by this service.</param>
        public BeaconService(IComplianceDatabaseLayer databaseLayer, ISitesService sitesService, BeaconPersistenceStrategy persistence, ISystemSettingsService systemSettings, IIMSettingsService imSettings, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("sitesService", sitesService);
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("im settings", imSettings);
            m_SitesService = sitesService;
            m_persistence = persistence;
            m_systemSettings = systemSettings;
            m_imSettings = imSettings;
            m_BeaconPolicyLogic = beaconPolicyLogic;
        }

        /// <summary>
        /// Gets all beacons with their policy and activity status
        /// </summary>
        /// <returns>The list of beacons</returns>
        public IEnumerable<BeaconListModel> GetBeacons()
        {
            var beacons = Session.Query<BeaconListModel>();
            foreach (var b in beacons)
            {
                // Status is derived per row from the revision number, enabled flag and last
                // activity time, so it is set here rather than read from the query.
                b.PolicyStatus = m_persistence.BeaconPolicyStatusGet(b.CurrentPolicyRevisionNo,b.LastKnownActivityTime);
                b.BeaconStatus = m_persistence.BeaconActivityStatusGet(b.IsEnabled, b.ActivityStatusID, b.LastKnownActivityTime);
                m_persistence.LoadNotifications(b);
            }
            return beacons;
        }

        /// <summary>
        /// Set the beacon name and parent beacon to the model
        /// </summary>
        /// <param name="model">Beacon to work on</param>
        public bool SetupModelForEdit(ConfigureBeaconModel model)
        {
            // A model without a UID is reported as not editable rather than throwing.
            if(model.BeaconUID == null)
            {
                return false;
            }

            // Get beacon to check if we need to consider parent
            var beacon = GetBeaconByUID((Guid)model.BeaconUID);
            if (beacon != null)
            {
                model.BeaconName = beacon.BeaconName;

                // The nullable form is checked first; PrimaryParentUID is read only when a parent
                // is set.
                if (beacon.PrimaryParentUIDNullable.HasValue)
                {
                    var parentBeacon = GetBeaconByUID(beacon.PrimaryParentUID);
                    // Parent fields stay unset if the parent UID no longer resolves to a beacon,
                    // but the edit setup still succeeds.
                    if (parentBeacon != null)
                    {
                        model.ParentBeaconUID = beacon.PrimaryParentUID.ToString();
                        model.ParentBeaconPath = parentBeacon.BeaconName;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a Beacon with all required properties.
        /// </summary>
        /// <param name="model">The Beacon being created</param>
        public void CreateBeacon(ConfigureBeaconModel model)
        {
            Ensure.ArgumentNotEmpty("beaconName", model.BeaconName);
            // The UID must be present and non-empty. An empty GUID is rejected like null.
            if (model.BeaconUID == null || model.BeaconUID == Guid.Empty)
                throw new InvalidOperationException("Cannot save Beacon: BeaconUID not set correctly");
            if (model.UpgradeMode == null)
                throw new InvalidOperationException("Cannot save Beacon: Upgrade mode not set correctly");

            Guid? parentUid = null;
            Guid parsedParentUid;
            // A missing, unparseable or empty-GUID parent yields no parent, so the beacon is
            // created at the root.
            if (Guid.TryParse(model.ParentBeaconUID, out parsedParentUid) && parsedParentUid != Guid.Empty)
            {
                parentUid = parsedParentUid;
            }

            // The hook increments the policy revision. It builds its own BeaconPolicyLogic over
            // the same DatabaseLayer rather than using m_BeaconPolicyLogic.
            Action postCreateHook = () =>
                {
                    var policyLogic = new BeaconPolicyLogic(DatabaseLayer);
                    policyLogic.IncrementRevision();
                };
            
            var conf = new BeaconConfigurationLogic(DatabaseLayer);
            // Both casts rely on the null checks above: BeaconUID is non-null and non-empty, and
            // UpgradeMode is non-null.
            conf.CreateBeacon((Guid)model.BeaconUID, parentUid, model.BeaconName, (int)model.UpgradeMode, model.Enabled, model.SpecificVersionPackageID, postCreateHook);
        }

        /// <summary>
        /// Save the beacon details
        /// </summary>
        /// <param name="model">The model entity to save</param>
        public void SaveBeacon(BeaconPropertiesEditModel model)
        {
            // A BeaconId of 0 is treated as not set.
            if (model.BeaconId == 0)
                throw new InvalidOperationException("Cannot save Beacon: BeaconID not set correctly");
            m_persistence.Save(model);
        }

        /// <summary>
        /// Deletes a Beacon with the given id
        /// </summary>
        /// <param name="id">The id of the Beacon to delete</param>
        public void DeleteBeacon(int id)
        {
            m_persistence.Delete(id);
        }

        /// <summary>
        /// Gets a Beacon with the given id
        /// </summary>
        /// <param name="beaconId">The id of the Beacon to get</param>
        /// <returns>The matching Beacon</returns>
        public BeaconPropertiesEditModel GetBeaconById(int beaconId)
        {
            // Load beacon details using the persistence strategy
            var model = m_persistence.Load(beaconId);
            if (model != null)
            {
                // Replaces whatever the persistence strategy loaded. The rows are filtered by
                // BeaconID in the query and mapped to BeaconSubnetList in memory after
                // AsEnumerable.
                model.Overview.AssociatedSubnets = Session.Query<SubnetModel>()
                    .Where(s => s.BeaconID == beaconId)
                    .AsEnumerable()
                    .Select(subnet => new BeaconSubnetList
                        {
                            SubnetAddress = subnet.SubnetAddress,
                            SubnetBits = subnet.SubnetBits,
                            SubnetIP = subnet.SubnetIP,
                            BeaconId = subnet.BeaconID,
                            IsEnabled = subnet.IsEnabled,
                            SiteName = subnet.SiteName,
                            SubnetId = subnet.SubnetID
                        })
                    .ToList();

                var approvedVersionId = m_imSettings.GetApprovedBeaconVersionID();
                var upgradeVersions = m_imSettings.GetBeaconUpgradeVersions();
                // upgradeVersions must not be empty, or First throws. Its first entry is taken as
                // the latest version.
                var latestVersion = upgradeVersions.First();
                // An approved ID of -1 falls back to the latest version. Any other value must
                // match a PackageID in the upgrade list, or First throws
                // InvalidOperationException.
                var approvedVersion = approvedVersionId == -1
                    ? latestVersion
                    : upgradeVersions.First(v => v.PackageID == approvedVersionId);

                model.Overview.BeaconApprovedVersion = approvedVersion.FullVersionString;
                model.Overview.BeaconLatestVersion = latestVersion.FullVersionString;
            }
            return model;
        }

        /// <summary>
        /// Called to check if a beacon name as already been used.
        /// </summary>
        /// <param name="beaconName">The beacon name</param>
        /// <param name="beaconId">The ID of the beacon to exempt from the check</param>
        /// <returns>True if the beacon name has already been used, otherwise false</returns>
        public bool BeaconNameExists(string beaconName, int beaconId)
        {
            // Pass the beacon's own ID when renaming so that its current name does not count as a
            // duplicate.
            return Session.Query<BeaconListModel>().Any(
                beacon => beacon.BeaconName == beaconName && beacon.BeaconID != beaconId);
        }

        /// <summary>
        /// Called to check if a beacon name as already been used.
        /// </summary>
        /// <param name="beaconName">The beacon name</param>
        /// <returns>True if the beacon name has already been used, otherwise false</returns>
        public bool BeaconNameExists(string beaconName, Guid? beaconUID)
        {
            IQueryable<Beacon> beacons = Session.Query<Beacon>().Where(b => b.BeaconName == beaconName);
            // With no UID every beacon is checked, which suits a beacon not yet saved. With a UID,
            // that beacon is excluded.
            if (beaconUID.HasValue)
                beacons = beacons.Where(b => b.BeaconUID != beaconUID);

            return beacons.Any();
        }

        /// <summary>
        /// Gets a Beacon with the given id
        /// </summary>
        /// <param name="beaconUId">The id of the Beacon to get</param>
        /// <returns>The matching Beacon</returns>
        public Beacon GetBeaconByUID(Guid beaconUId)
        {
            Beacon beacon = null;

            // Callers test the result for null to detect an unknown UID.
            beacon = Session.GetObjectByField<Beacon>("BeaconUID", beaconUId);
            return beacon;
        }

        /// <summary>
        /// Check if a beacon's UID is defined in the system.
        /// </summary>
        /// <param name="beaconUID">The uid of the beacon being verified.</param>
        /// <returns>"ExistsInTenant" if the uid is found in the current tenant.
        /// "ExistsInOtherTenant" if the uid is found in a different tenant.
        /// "NotExists" if the uid is not used by any beacon in the system.</returns>
        public BeaconExistence BeaconUIDExists(Guid beaconUID)
        {
            var tenantInfo = ActionsFactory.BeaconActions.LookupTenant(beaconUID);

            var beaconExists = BeaconExistence.NotExists;
            // A null lookup result means no beacon anywhere uses this UID.
            if (tenantInfo != null)
            {
                if (ActionsFactory.TenantActions.IsMultiTenantSystem())
                {
                    if (tenantInfo.TenantUID == this.CurrentTenantUID)
                    {
                        beaconExists = BeaconExistence.ExistsInTenant;
                    }
                    else
                    {
                        beaconExists = BeaconExistence.ExistsInOtherTenant;
                    }
                }
                else
                {
                    // On a single-tenant system any match counts as the current tenant, so
                    // ExistsInOtherTenant is returned only on multi-tenant systems.
                    beaconExists = BeaconExistence.ExistsInTenant;
                }
            }

            return beaconExists;
           
        }
        /// <summary>
        /// Get list of subnets which are assigned to beacons
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SubnetModel> GetAssignedSubnets(bool? getEnabledSubnets = null)
        {
            var options = Session.Query<SubnetModel>();

            if (getEnabledSubnets.HasValue)
            {
                // Rows with no beacon are excluded first. The enabled filter applies only when a
                // value is given.
                return options.Where(s => s.BeaconID != null && s.IsEnabled == getEnabledSubnets);
            }

            return options.Where(s => s.BeaconID != null);
        }

        /// <summary>
        /// Get list of subnets which are not assigned to beacons
        /// </summary>
        /// <returns></returns>
        public IEnumerable<UnassignedSubnetModel> GetUnassignedNewSubnets(bool? getEnabledSubnets = null, string searchText = null)
        {
            var options = Session.Query<UnassignedSubnetModel>()
                .Where(s => s.BeaconID == null);

            if (getEnabledSubnets.HasValue)
            {
                options = options.Where(s => s.IsEnabled == getEnabledSubnets);
            }

            // The text search over site name and subnet IP is applied only for non-empty text.
            // Otherwise the filtered query is returned as is.
            if (!string.IsNullOrEmpty(searchText))
            {
                options = new SearchQueryable<UnassignedSubnetModel>(options, searchText,
                    model => model.SiteName,
                    model => model.SubnetIP);
            }

            return options;
        }

        /// <summary>
        /// Disables subnet with given id
        /// </summary>
        /// <param name="subnetIds">The subnets to disable</param>
        public void DisableSubnets(IEnumerable<int> subnetIds)
        {
            // An empty selection does nothing and does not call the sites service.
            if (!subnetIds.Any()) { return; }
            var subnetsToDisable = m_SitesService.GetSubnetsbySubnetIds(subnetIds);
            // Every requested ID must resolve to a subnet. Otherwise nothing is changed or saved
            // and an exception is thrown.
            if (subnetsToDisable.Count() != subnetIds.Count())
            {
                throw new Exception("One or more selected subnets no longer exist in the system.");
            }

            foreach (var subnet in subnetsToDisable)
            {
                subnet.IsEnabled = false;
            }

            m_SitesService.SaveSubnets(subnetsToDisable);
        }

        /// <summary>
        /// Assign subnets to the given beacon
        /// </summary>
        /// <param name="subnetIds">The subnets to assign</param>
        /// <param name="beaconId">The beacon to assign the subnets to</param>
        /// <returns></returns>
        public void AssignNewSubnetsToBeacon(IEnumerable<int> subnetIds, int beaconId)
        {
            // An empty selection returns before the beacon is loaded or saved.
            if (!subnetIds.Any()) { return; }
            // ToList keeps the fetched subnets fixed, so the count check, the assignment check and
            // the mapping all see the same set.
            var subnets = m_SitesService.GetSubnetsbySubnetIds(subnetIds).ToList();
            var beaconSubnets = subnets.Select(subnet => new BeaconSubnetList
                                                      {
                                                          SubnetAddress = subnet.SubnetAddress,
                                                          SubnetBits = subnet.SubnetBits,
                                                          SubnetIP = subnet.SubnetIP,
                                                          BeaconId = subnet.BeaconID,
                                                          IsEnabled = subnet.IsEnabled,
                                                          SiteName = subnet.SiteName,
                                                          SubnetId = subnet.SubnetID
                                                      }).ToList();

            if (subnets.Count() != subnetIds.Count())
            {
                throw new Exception("One or more selected subnets no longer exist in the system.");
            }

            // Only subnets with no beacon may be assigned. One already-assigned subnet rejects the
            // whole batch.
            if (subnets.Any(sm => sm.BeaconID != null))
            {
                throw new Exception("At least one subnet already assigned to a beacon.");
            }

            // The beacon is reloaded so the new subnets are appended to its current list. Their
            // IDs are also recorded in Subnets.Added for the save.
            var beaconDetails = GetBeaconById(beaconId);
            beaconDetails.Overview.AssociatedSubnets.AddRange(beaconSubnets);
            foreach (var subnet in beaconSubnets)
            {
                beaconDetails.Subnets.Added.Add(subnet.SubnetId);
            }
            // SaveBeacon rejects a BeaconId of 0.
            SaveBeacon(beaconDetails);
        }

        /// <summary>
        /// Get the names of all beacons
        /// </summary>
        /// <returns>A list of beacon ids and names</returns>
        public NameIDInfoI18NCollection GetBeaconNames()
        {
            var retVal = new NameIDInfoI18NCollection();
            // Goes through GetBeacons, so policy status, activity status and notifications are
            // computed for every beacon even though only the ID and name are used.
            var beacons = GetBeacons();
            foreach (var beacon in beacons)
            {
                // The beacon name serves as both the resource name and the default description.
                retVal.Add(new NameIDInfoI18N { ID = beacon.BeaconID, ResourceName = beacon.BeaconName, DefaultDescription = beacon.BeaconName });
            }

            return retVal;
        }

        /// <summary>
        /// Gets the Beacon configuration Xml for the beacon
        /// </summary>
        /// <param name="beaconUID">The UID of the beacon</param>
        /// <param name="parentBeaconIdentifier">The UID of Parent Beacon</param>
        /// <returns>The Xml</returns>
        public byte[] GetBeaconConfigurationXml(Guid beaconUID, string parentBeaconIdentifier)
        {
            var parentUId = Conversion.ConvertTo<Guid?>(parentBeaconIdentifier);
            // An empty GUID is treated like no parent, matching how CreateBeacon treats an empty
            // parent UID.
            if (parentUId != null && parentUId == Guid.Empty)
                parentUId = null;

            var conf = new BeaconConfigurationLogic(DatabaseLayer);
            var xml = conf.GetBeaconConfigurationXml(beaconUID, parentUId);
            return xml;
        }

        /// <summary>
        /// Get the unassigned subnets
        /// </summary>
        /// <param name="searchText"> </param>
        /// <returns>List of unassigned subnets for a beacon</returns>
        public IEnumerable<BeaconUnassignedSubnets> GetUnassignedBeaconSubnets(string searchText)
        {
           var model = Session.Query<BeaconUnassignedSubnets>();
           // The search wrapper is always applied here, whatever the searchText value.
           var searchModel =  new SearchQueryable<BeaconUnassignedSubnets>(model, searchText, subnet => subnet.SiteName,subnet => subnet.SubnetIP);
           return searchModel;
        }

        /// <summary>
        /// Get the assigned subnets
        /// </summary>
        /// <param name="id">The id of the beacon</param>
        /// <param name="searchText"> </param>
        /// <returns>List of assigned subnets for a beacon</returns>
        public IEnumerable<BeaconSubnetList> GetAssignedBeaconSubnets(int id, ListChanges<int> changes,string searchText)
        {
            //Grid_SubnetListModelbyBeacon is a udf, the id is used in both the where clause of the query and the function,
            //OverrideTableName cannot be used as the function return values that are not specified in the where clause are retained
            Session.OverrideTableName<BeaconSubnetList>("dbo.Grid_SubnetListModelbyBeacon({0}, {1})", id, new XpoXmlValue((changes ?? new ListChanges<int>()).ToXml()));
            // The override must be set on the session before this query is built, so the query
            // reads from the function. A null changes argument is passed as an empty ListChanges.
            var model = Session.Query<BeaconSubnetList>();
            var searchModel = new SearchQueryable<BeaconSubnetList>(model, searchText, subnet => subnet.SiteName, subnet => subnet.SubnetIP);
            return searchModel;
        }

        /// <summary>
        /// Get beacon history
        /// </summary>
        /// <param name="id">The beacon id</param>
        /// <returns>The historical data</returns>
        public IEnumerable<BeaconsHistoryListModel> GetBeaconHistory(int? id)
        {
            var model = new List<BeaconsHistoryListModel>();
            for (int i = 0; i < 10; i++)
            {
                BeaconsHistoryListModel listModel = new BeaconsHistoryListModel();
                listModel.Date = DateTime.Today.AddDays(i);
                listModel.Description = "Test Record";
                listModel.Operator = "Test User";
                model.Add(listModel);
            }
            return model;
        }

        /// <summary>
        /// Get the devices of a beacon
        /// </summary>
        /// <param name="id">The beacon id</param>
        /// <returns>The devices</returns>
        public IEnumerable<DeviceListModel> GetDeviceList(int? id)
        {
            //This is a UDF, the id is used in both the where clause of the query and the function,
            //OverrideTableName cannot be used as the function return values that are not specified in the where clause are retained
            Session.OverrideTableName<DeviceListModel>("dbo.DevicesByBeacon({0})", id);
            // The override above must precede this query. A null id is passed through to the
            // function as is.
            var options = Session.Query<DeviceListModel>();

            return options;
        }

        /// <summary>
        /// Search the database for beacon groups
        /// </summary>
        /// <param name="searchText">Text to find in the tree nodes</param>
        /// <param name="searchParam">Id, for determining path to root of tree node</param>
        /// <returns>The tree nodes</returns>
        public IEnumerable<BeaconParentSelectionTreeModel> SearchForBeaconGroups(string searchText, string searchParam)
        {

            // The table override runs inside the callback, so it uses the ExpandedIds and IsTree
            // of the tree request at the time the grid executes the query.
            var wrapper = new GridQueryable<BeaconParentSelectionTreeModel>(Session.Query<BeaconParentSelectionTreeModel>(),
                (tree, queryable) =>
                {
                    var expandedIds = tree.ExpandedIds ?? new List<string>();
                    var expandedXmlParam = expandedIds.Cast<string>().ToXml();

                    // A blank or unparseable searchParam leaves searchGuid as Guid.Empty.
                    // Surrounding double quotes are stripped first, so a quoted GUID string still
                    // parses.
                    var searchGuid = Guid.Empty;
                    if (!string.IsNullOrEmpty(searchParam))
                        Guid.TryParse(searchParam.Replace("\"", ""), out searchGuid);

                    //Tree_BeaconParentSelectionTreeModel is a udf, the id is used in both the where clause of the query and the function,
                    //OverrideTableName cannot be used as the function return values that are not specified in the where clause are retained
                    Session.OverrideTableName<BeaconParentSelectionTreeModel>("dbo.Tree_BeaconParentSelectionTreeModel({0}, {1}, {2})", new XpoXmlValue(expandedXmlParam), tree.IsTree, searchGuid);
                    return queryable;
                });

            return wrapper;
        }

        /// <summary>
        /// Returns a queryable instance which represents all Beacons and their Subnets
        /// </summary>
        /// <param name="enabledOnly">Whether to only include enabled Beacons and Subnets</param>
        /// <returns></returns>
        public IQueryable<BeaconSubnetModel> GetBeaconsAndSubnets(bool enabledOnly)
        {
            var beacons = Session.Query<BeaconSubnetModel>();
            // When enabledOnly is false the predicate is always true and every row is returned.
            return beacons.Where(x=>!enabledOnly || x.Enabled==true);
        }

        /// <summary>
        /// Gets all beacons
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AllBeaconsTreeEditModel> GetAllBeacons()
        {
            var wrapper = new GridQueryable<AllBeaconsTreeEditModel>(Session.Query<AllBeaconsTreeEditModel>(),
                (tree, queryable) =>
                {
                    // A missing ExpandedIds list is sent to the function as an empty XML list
                    // rather than null.
                    var expandedIds = tree.ExpandedIds ?? new List<string>();
                    var expandedXmlParam = expandedIds.Cast<string>().ToXml();

                    //Tree_BeaconTreeModel is a udf, the id is used in both the where clause of the query and the function,
                    //OverrideTableName cannot be used as the function return values that are not specified in the where clause are retained
                    Session.OverrideTableName<AllBeaconsTreeEditModel>("dbo.Tree_BeaconTreeModel({0}, {1})", new XpoXmlValue(expandedXmlParam), tree.IsTree);
                    return queryable;
                });

            return wrapper;
        }

        #region Beacon Properties and Status

        /// <summary>
        /// Get all the properties of a beacon
        /// </summary>
        /// <param name="beaconId">The beacon id</param>
        /// <returns>The beacons property value list</returns>
        public IEnumerable<BeaconPropertyValueModel> GetBeaconPropertyValues(int beaconId)
        {
            var beaconProperties = Session.Query<BeaconPropertyValueModel>();
            return beaconProperties.Where(x => x.BeaconID == beaconId);
        }

        /// <summary>
        /// Get the properties of the beacons
        /// </summary>
        /// <returns>The beacon properties</returns>
        public BeaconPropertiesStatusWidgetModel GetBeaconPropertyValuesForAllBeacons()
        {
             // Used only to build the three property key names below, so all three figures come
             // from the same template's properties.
             string beaconTemplateName = "FolderStatistics";
             int fileCount = GetBeaconPropertyValue<int>(BeaconPropertyKeyNames.GetFileCountAttrName(beaconTemplateName)).Sum();
             long totalSize = GetBeaconPropertyValue<long>(BeaconPropertyKeyNames.GetTotalSizeAttrName(beaconTemplateName)).Sum();
             // Max on an empty sequence throws, so DefaultIfEmpty makes "no pending files" give 0.
             // Sum already returns 0 when empty, so the two lines above need no guard. The int Sum
             // throws OverflowException if the total passes int.MaxValue.
             long oldestWaiting = GetBeaconPropertyValue<long>(BeaconPropertyKeyNames.GetMaxAgeAttrName(beaconTemplateName)).DefaultIfEmpty().Max();

            return new BeaconPropertiesStatusWidgetModel
                {
                    TotalFilesWaiting = fileCount,
                    OldestPending = oldestWaiting,
                    TotalFileSize = totalSize
                };
        }

        /// <summary>
        /// Gets a beacon property value by name
        /// </summary>
        /// <typeparam name="T">The datatype the value should be converted to</typeparam>
        /// <param name="propertyName">The full name of the beacon property</param>
        /// <returns>A list of the beacon property values</returns>
        private List<T> GetBeaconPropertyValue<T>(string propertyName)
        {
            // AsEnumerable loads every BeaconPropertyValue row and filters by KeyName in memory.
            // The conversion uses the invariant culture, so a stored "1234" converts the same
            // whatever the server culture is. A value that cannot convert to T throws and fails
            // the whole call.
            return Session.Query<BeaconPropertyValue>()
                .AsEnumerable()
                .Where(x => x.KeyName == propertyName)
                .Select(x => (T)Convert.ChangeType(x.Value, typeof(T), CultureInfo.InvariantCulture))
                .ToList();
        }
        #endregion

        /// <summary>
        /// Deletes a series of beacons.
        /// </summary>
        /// <param name="beaconIds">The beaconIds for the beacons to be removed.</param>
        public void DeleteBeacons(IEnumerable<string> beaconIds)
        {
            // All deletions share one transaction. The commit below is reached only if every ID
            // parses and deletes without throwing. int.Parse throws on a non-numeric ID.
            using (Session.DoTransaction())
            {
                foreach (var beaconId in beaconIds)
                {
                    int bId = int.Parse(beaconId);
                    // The beacon is read before DeleteBeacon runs so its BeaconUID is still known
                    // for the step cleanup and for RemoveBeacon afterwards.
                    var beacon = Session.GetObjectByKey<Beacon>(bId);

                    if (beacon != null)
                    {
                        // Execution steps are matched on BeaconUID, not on the integer ID, and are
                        // removed before the beacon itself.
                        var execStepsToDelete = Session.GetObjectsByField<TaskExecutionStatusStep>("BeaconUID", beacon.BeaconUID);
                        if (execStepsToDelete.Any())
                        {
                            Session.DeleteObjectsByKey<TaskExecutionStatusStep>(execStepsToDelete.Select(i=>i.TaskExecutionStatusStepID));
                        }
                    }

                    // Runs even when no Beacon was found for the ID; only the UID-based cleanup is
                    // skipped in that case.
                    DeleteBeacon(bId);

                    if (beacon != null)
                    {
                        var conf = new BeaconConfigurationLogic(DatabaseLayer);
                        conf.RemoveBeacon(beacon.BeaconUID);
                    }
                }

                Session.ExplicitCommitTransaction();
            }
        }
    }
}
