using System;
using System.Collections.Generic;
using Welrotec.Beacon.Data;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    /// <summary>
    /// The service is disposable and must be disposed by its owner. Types written as
    /// Data.ViewModels... resolve through the enclosing namespaces to Welrotec.Web.Data, not to the
    /// imported Welrotec.Beacon.Data, because a using directive does not bring nested namespace
    /// names into scope.
    /// </summary>
    public interface IIMSettingsService : ILogicService, IDisposable
    {
        /// <summary>
        /// Saves the Inventory Management settings to the database.
        /// </summary>
        /// <param name="model">The Inventory Management settings to save to the database.</param>
        void SaveIMSettings(IMSettingsModel model);

        /// <summary>
        /// Gets the Inventory Management settings model, populated with values from the Master Configuration File and the database.
        /// </summary>
        /// <returns>The Inventory Management settings model, populated with values from the database.</returns>
        IMSettingsModel GetIMSettings();

        /// <summary>
        /// This returns nothing, so its whole effect is on the model instance passed in. Callers
        /// must keep using that same instance afterwards.
        /// </summary>
        void SetupModelForEdit(IMSettingsModel model);

        /// <summary>
        /// Gets the approved Beacon version ID.
        /// </summary>
        /// <returns>The approved Beacon version ID.</returns>
        int GetApprovedBeaconVersionID();

        /// <summary>
        /// Gets a list of Beacon upgrade revisions applicable to the installation.
        /// </summary>
        /// <returns>The a list of Beacon upgrade revisions applicable to this installation.</returns>
        BeaconUpgradeVersionList GetBeaconUpgradeVersions();

        /// <summary>
        /// This returns the same AvailablePackage type that GetActiveAvailablePackage returns as a
        /// single item. An empty sequence is a valid result.
        /// </summary>
        IEnumerable<AvailablePackage> GetAvailableManualAgents();

        /// <summary>
        /// Gets a list of Beacon upgrade revisions selectable for installations.
        /// </summary>
        /// <returns>The a list of Beacon upgrade revisions selectable for installations.</returns>
        AgentUpgradeVersionList GetAgentUpgradeVersions();

        /// <summary>
        /// The version is passed as a string. The returned List belongs to the caller and can be
        /// modified without going back through the service.
        /// </summary>
        List<AgentUpgradePlatforms> GetAllAgentSupportedPlatforms(string p_version);

        /// <summary>
        /// Gets the selected Agent Upgrade Mode Type.
        /// </summary>
        /// <returns>The selected Agent Upgrade Mode Type.</returns>
        Data.ViewModels.Beacons.IMSettings.AgentUpgradeModeTypes GetAgentUpgradeModeType();

        /// <summary>
        /// Get Active available package(version and revision).
        /// </summary>
        /// <returns>Active available agent version and revision number.</returns>
        AvailablePackage GetActiveAvailablePackage();

        /// <summary>
        /// Gets a list of Master Configuration File versions applicable to the installation.
        /// </summary>
        /// <returns>The a list of Master Configuration File versions applicable to this installation.</returns>
        IEnumerable<MasterConfigurationFileVersionListModel> GetAllMasterConfigrationFileVersion();

        /// <summary>
        /// Gets the possible option states for master configuration file selection.
        /// </summary>
        /// <returns></returns>
        IList<MasterConfigurationFileOptionStateI18N> GetMasterConfigurationFileOptionStates();

        /// <summary>
        /// Gets the currently selected master configuration file selection.
        /// </summary>
        /// <returns></returns>
        MasterConfigurationFileSelection GetMasterConfigurationFileSelection();

        /// <summary>
        /// Gets the latest master configuration file revision.
        /// </summary>
        /// <returns></returns>
        Int32 GetLatestMasterConfigrationFileVersion();

        /// <summary>
        /// Returns the selected inventory settings file
        /// </summary>
        /// <param name="selectedRevision">The selected version ID to upload to the inventory settings.</param>
        /// <returns></returns>
        byte[] GetInventorySettingsFile(int selectedRevision);

        /// <summary>
        /// Gets a list of selected Targets for agent upgrade.
        /// </summary>
        /// <returns>List of targets selected for beacon group.</returns>
        IEnumerable<Data.ViewModels.Beacons.IMSettings.AgentUpgradeTargetsListModel> GetSelectedTargetsForAgentUpgrade(ListChanges<Int32> changes);

        /// <summary>
        /// The return type is fully qualified to the Beacons view-model namespace. This differs
        /// from the selected-target methods, which return types from the IMSettings sub-namespace.
        /// </summary>
        IEnumerable<Data.ViewModels.Beacons.TargetSearchModel> SearchTargets(string searchText);

        /// <summary>
        /// Gets a list of all beacons and beacon groups.
        /// </summary>
        /// <returns>List of beacon groups.</returns>
        IEnumerable<Data.ViewModels.Beacons.BeaconGroupsListModel> GetBeaconGroupList();

        /// <summary>
        /// Gets a list of selected Beacons for Beacon Group.
        /// </summary>
        /// <returns>A list of selected Beacons.</returns>
        IEnumerable<Data.ViewModels.Beacons.IMSettings.BeaconGroupBeaconsListModel> GetSelectedBeaconsForBeaconGroup(Int32? beaconGroupID, ListChanges<Int32> changes);

        /// <summary>
        /// Gets a list of selected Targets for Beacon Group.
        /// </summary>
        /// <returns>List of targets selected for beacon group.</returns>
        IEnumerable<Data.ViewModels.Beacons.IMSettings.BeaconGroupTargetsListModel> GetSelectedTargetsForBeaconGroup(Int32? beaconGroupID, ListChanges<Int32> changes);

        /// <summary>
        /// This is a free-text search that returns BeaconSearchModel rows from the Beacons
        /// view-model namespace.
        /// </summary>
        IEnumerable<Data.ViewModels.Beacons.BeaconSearchModel> SearchBeaconGroupBeacon(string searchText);

        /// <summary>
        /// Deletes the Beacon Group.
        /// </summary>
        void DeleteBeaconGroup(Int32 beaconGroupID);

        /// <summary>
        /// Gets the Beacon Group to edit.
        /// </summary>
        /// <returns>Beacon Group model to edit.</returns>
        Data.ViewModels.Beacons.BeaconGroupEditModel GetBeaconGroupForEdit(Int32 beaconGroupID);
        /// <summary>
        /// Determine whether Beacon Group Name is unique
        /// </summary>
        /// <param name="beaconGroupName">Beacon Group Name</param>
        /// <param name="beaconGroupID">Beacon Group ID</param>
        /// <returns>boolean true/false</returns>
        bool IsBeaconGroupNameUnique(string beaconGroupName, int beaconGroupID);

        /// <summary>
        /// Save Beacon Group to the database
        /// </summary>
        /// <param name="beaconGroup">Beacon Group model</param>
        void SaveBeaconGroup(Data.ViewModels.Beacons.BeaconGroupEditModel beaconGroup);
    }
}
