using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Beacons
{
    /// <summary>
    /// Used as a return type for <see cref="IBeaconService.BeaconUIDExists"/> to indicate whether the beacon UID given
    /// exists in the current tenant, an other tenant or not at all.
    /// </summary>
    public enum BeaconExistence
    {
        /// <summary>The beacon does not exist at all</summary>
        NotExists,
        /// <summary>The beacon already exists in the current tenant</summary>
        ExistsInTenant,
        /// <summary>The beacon already exists in another tenant</summary>
        ExistsInOtherTenant
    }

    /// <summary>
    /// Beacon operations for the current tenant; the service is disposable, so callers should
    /// dispose it after use. The two BeaconNameExists overloads identify the beacon being saved so
    /// that its own name is not reported as a clash. The int form takes 0 for a beacon not yet
    /// saved; the Guid form takes a nullable UID. BeaconUIDExists has three results rather than a
    /// bool, so a UID already held by another tenant can be told apart from one in this tenant. In
    /// the subnet getters, a null getEnabledSubnets applies no enabled-state filter.
    /// GetAssignedBeaconSubnets takes the pending list changes so the grid can show edits that are
    /// not yet saved. DeleteBeacons takes IDs as strings, while DeleteBeacon takes an int.
    /// GetBeaconConfigurationXml returns the file as raw bytes, with the parent given as a string
    /// identifier rather than a Guid.
    /// </summary>
    public interface IBeaconService : ILogicService, IDisposable
    {
        /// <summary>
        /// Retrieves a collection of Beacon objects representing all beacons in the system
        /// </summary>
        /// <returns></returns>
        IEnumerable<BeaconListModel> GetBeacons();

        /// <summary>
        /// Sets up or updates the model as appropriate prior to display in the Edit UI. 
        /// </summary>
        /// <param name="model">model to set up</param>
        /// <returns>Whether the model has been set up for editing a beacon</returns>
        bool SetupModelForEdit(ConfigureBeaconModel model);

        /// <summary>
        /// Creates a new Beacon and saves it to the database
        /// </summary>
        /// <param name="model"></param>
        void CreateBeacon(ConfigureBeaconModel model);

        /// <summary>
        /// Saves an existing beacon to the database
        /// </summary>
        /// <param name="model"></param>
        void SaveBeacon(BeaconPropertiesEditModel model);

        /// <summary>
        /// Deletes an existing beacon from the database
        /// </summary>
        /// <param name="id"></param>
        void DeleteBeacon(int id);

        /// <summary>
        /// Retrieve an existing Beacon from the database
        /// </summary>
        /// <param name="beaconId">Beacon ID number</param>
        /// <returns></returns>
        BeaconPropertiesEditModel GetBeaconById(int beaconId);

        /// <summary>
        /// Retrieve an existing Beacon from the database
        /// </summary>
        /// <param name="beaconUID">Beacon UID</param>
        /// <returns></returns>
        GalveTix.Compliance.Database.API.Beacon GetBeaconByUID(Guid beaconUID);

        /// <summary>
        /// Determines whether a given beacon name exists in the context of a given beacon ID
        /// </summary>
        /// <param name="beaconName">The name under test</param>
        /// <param name="beaconId">
        /// The ID of the beacon to which the name presumably shouldn't refer, typically set to the beacon being saved;
        /// 0 if a new beacon
        /// </param>
        /// <returns>true if the name exists, false otherwise</returns>
        bool BeaconNameExists(string beaconName, int beaconId);

        /// <summary>
        /// Determines whether a given beacon name exists in the context of a given beacon ID
        /// </summary>
        /// <param name="beaconName">The name under test</param>
        /// <param name="beaconUID">The UID of the beacon to which the name presumably shouldn't refer, typically set to the beacon being saved</param>
        /// <returns>true if the name exists, false otherwise</returns>
        bool BeaconNameExists(string beaconName, Guid? beaconUID);

        /// <summary>
        /// Determines whether a given beacon UID exists in the current tenant, an other tenant or not at all.
        /// </summary>
        /// <param name="beaconUID">The beacon UID under test</param>
        /// <returns><see cref="BeaconExistence"/> indicating if the beacon UID exists in the current tenant,
        /// another tenant or not at all</returns>
        BeaconExistence BeaconUIDExists(Guid beaconUID);

        /// <summary>
        /// Gets a collection of SubnetModel objects representing all the assigned subnets in the system
        /// and their assigned beacons
        /// </summary>
        /// <returns></returns>
        IEnumerable<SubnetModel> GetAssignedSubnets(bool? getEnabledSubnets = null);

        /// <summary>
        /// Gets a collection of SubnetModel objects representing all the unassigned 
        /// inventory subnets in the system
        /// </summary>
        /// <returns></returns>
        IEnumerable<UnassignedSubnetModel> GetUnassignedNewSubnets(bool? getEnabledSubnets = null, string searchText = null);

        /// <summary>
        /// Disable subnets in full.
        /// </summary>
        /// <param name="subnetIds">the subnets to disable</param>
        void DisableSubnets(IEnumerable<int> subnetIds);

        /// <summary>
        /// Assigns one or more unassigned subnets to a beacon
        /// </summary>
        /// <param name="subnetIds">enumerable of subnet ids to assign to the beaconid</param>
        /// <param name="beaconId">beacon to which the subnets are assigned</param>
        void AssignNewSubnetsToBeacon(IEnumerable<int> subnetIds, int beaconId);

        /// <summary>
        /// Returns the collection of beacon names which are translatable. To be used for upgrading them.
        /// </summary>
        /// <returns></returns>
        NameIDInfoI18NCollection GetBeaconNames();

        /// <summary>
        /// Returns the byte array of a bncmgmt configuration file for a given beacon uid. This beacon can be child of the beacon parentBeaconIdentifier.
        /// </summary>
        /// <param name="beaconUID">the uid of the beacon</param>
        /// <param name="parentBeaconIdentifier">the uid of the parent beacon</param>
        /// <returns>the byte array of the bncmgmt configuration file</returns>
        byte[] GetBeaconConfigurationXml(Guid beaconUID, string parentBeaconIdentifier);

        /// <summary>
        /// Gets the unassigned subnets with status
        /// </summary>
        /// <param name="searchText">The search text</param>
        /// <returns>IEnumerable of BeaconUnassignedSubnets</returns>
        IEnumerable<BeaconUnassignedSubnets> GetUnassignedBeaconSubnets(string searchText);

        /// <summary>
        /// Gets the assigned subnets with status for the beacon
        /// </summary>
        /// <param name="id">The beacon id</param>
        /// <param name="changes">The list changes</param>
        /// <param name="searchText">The search text</param>
        /// <returns>IEnumerable of BeaconSubnetList</returns>
        IEnumerable<BeaconSubnetList> GetAssignedBeaconSubnets(int id, ListChanges<int> changes, string searchText);

        /// <summary>
        /// Gets the assigned devices
        /// </summary>
        /// <param name="id">The beacon id</param>
        /// <returns>IEnumerable of DeviceListModel</returns>
        IEnumerable<DeviceListModel> GetDeviceList(int? id);

        /// <summary>
        /// Gets the devices that have broadcast through this beacon
        /// </summary>
        /// <param name="id">The beacon ID</param>
        /// <returns>Enumeration of beacon history list models</returns>
        IEnumerable<BeaconsHistoryListModel> GetBeaconHistory(int? id);

        /// <summary>
        /// Search for Beacons Groups
        /// </summary>
        /// <param name="searchText">Search string</param>
        /// <param name="searchParam">Parameter to search</param>
        /// <returns>IEnumerable of BeaconParentSelectionTreeModel</returns>
        IEnumerable<BeaconParentSelectionTreeModel> SearchForBeaconGroups(string searchText, string searchParam);

        /// <summary>
        /// Gets all beacons
        /// </summary>
        /// <returns>IEnumerable of AllBeaconsTreeEditModel</returns>
        IEnumerable<AllBeaconsTreeEditModel> GetAllBeacons();

        /// <summary>
        /// Gets all beacons and subnets
        /// </summary>
        /// <param name="enabledOnly">Boolean representing only enabled subnets</param>
        /// <returns>IQueryable of BeaconSubnetModel</returns>
        IQueryable<BeaconSubnetModel> GetBeaconsAndSubnets(bool enabledOnly);

        /// <summary>
        /// Deletes a set of Beacons
        /// </summary>
        /// <param name="beaconIds">Set of Beacon IDs</param>
        void DeleteBeacons(IEnumerable<string> beaconIds);

        /// <summary>
        /// Get beacon property values for all beacons
        /// </summary>
        /// <returns>BeaconPropertiesStatusWidgetModel</returns>
        BeaconPropertiesStatusWidgetModel GetBeaconPropertyValuesForAllBeacons();

        /// <summary>
        /// Gets the status and version of all beacon properties
        /// </summary>
        /// <param name="beaconId">beacon id</param>
        /// <returns>IEnumerable of BeaconPropertyValueModel</returns>
        IEnumerable<BeaconPropertyValueModel> GetBeaconPropertyValues(int beaconId);
    }
}
