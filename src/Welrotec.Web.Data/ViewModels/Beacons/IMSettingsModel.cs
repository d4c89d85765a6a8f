/*
 * Holds the inventory settings of beacons and agents while they are edited. These cover file
 * scanning (inclusion and exclusion), the schedule with its rerun and missed-event options, IBM
 * PVU and container scanning, the ARL and master configuration file versions, agent upgrades and
 * the approved beacon version. The constructor creates most nested models and collections up
 * front, so a form can bind into them straight away. Agent upgrade platforms and targets are
 * carried both as a current list and as a set of changes.
 */
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The inventory settings of the beacons and agents, as they are edited.
    /// </summary>
    public class IMSettingsModel
    {
        /// <summary>
        /// Leaves only AdoptionAllowedManagedTargetKeys and AgentUpgradePlatformsList null; every
        /// other collection and nested model starts non-null.
        /// </summary>
        public IMSettingsModel()
        {
            // Inclusion and exclusion share the FileScanModel shape; the exclusion settings list
            // directories the scan leaves out.
            InclusionSettings = new FileScanModel();
            ExclusionSettings = new FileScanModel();
            ScheduleDetails = new SchedulesEditModel();
            // Key 0 selects hours, so a new model defers a rerun in hours until another unit is
            // chosen.
            RerunDeferTimeUnits = new StringWithKey<int>(0);
            // Records the platforms the edit added or removed, next to the full
            // AgentUpgradePlatformsList.
            AgentUpgradePlatformsChanges = new ListChanges<int, AgentUpgradePlatforms>();
            AgentUpgradeTargetsChanges = new ListChanges<int>();
            ManagedTargets = new List<IBMPVUManagedTarget>();
            ManagedVirtualClusterServerTargets = new List<VirtualClusterServerTargets>();
            Notifications = new List<NotificationModel>();
        }

        public FileScanModel InclusionSettings { get; set; }

        public FileScanModel ExclusionSettings { get; set; }

        public SchedulesEditModel ScheduleDetails { get; set; }

        public bool SuccessReRunStatus { get; set; }

        /// <summary>
        /// The unit of <see cref="ReRunDeferDuration"/>: 0 hours, 1 minutes, 2 days.
        /// </summary>
        public StringWithKey<int> RerunDeferTimeUnits { get; set; }

        /// <summary>
        /// Counted in the unit chosen by RerunDeferTimeUnits; for example 3 with key 2 defers the
        /// rerun by three days.
        /// </summary>
        public int ReRunDeferDuration { get; set; }

        public bool RunMissedEventStatus { get; set; }

        public int BeaconDownloadInterval { get; set; }

        public bool RestrictPolicyToTargetedDevicesOnly { get; set; }

        public bool EnableIBMPVUScanning { get; set; }

        public bool EnableIBMPVUVMWareScanning { get; set; }

        /// <summary>
        /// Nullable, so no interval can be held apart from zero.
        /// </summary>
        public int? IBMPVUScanIntervalMinutes { get; set; }

        public bool EnableContainerFeature { get; set; }

        public bool EnableDockerScanning { get; set; }

        public bool IsIBMLicensed { get; set; }

        public List<IBMPVUManagedTarget> ManagedTargets { get; set; }

        public List<VirtualClusterServerTargets> ManagedVirtualClusterServerTargets { get; set; }

        /// <summary>
        /// Not created by the constructor, so it is null until set.
        /// </summary>
        public List<int> AdoptionAllowedManagedTargetKeys { get; set; }

        public int InventoryARLOptionState { get; set; }

        public int SelectedMasterConfigurationFileOptionStateID { get; set; }

        public int CurrentInventoryARLVersion { get; set; }

        /// <summary>
        /// Can differ from CurrentInventoryARLVersion when a version other than the one in use is
        /// picked.
        /// </summary>
        public int SelectedInventoryARLVersion { get; set; }

        public string VersionToDeploy { get; set; }

        public string DeprecationKBName { get; set; }

        public string DeprecationKBLink { get; set; }

        public string DeprecatedVersion { get; set; }

        public AgentUpgradeModeTypes UpgradeMode { get; set; }

        public List<AgentUpgradePlatforms> AgentUpgradePlatformsList { get; set; }

        public ListChanges<int, AgentUpgradePlatforms> AgentUpgradePlatformsChanges { get; set; }

        /// <summary>
        /// Only the target IDs are tracked as changes; upgrade targets have no full list here.
        /// </summary>
        public ListChanges<int> AgentUpgradeTargetsChanges { get; set; }

        /// <summary>
        /// The ID of the approved beacon package, -1 where the latest is used.
        /// </summary>
        public int ApprovedBeaconVersion { get; set; }

        public string LatestBeaconVersion { get; set; }

        public List<NotificationModel> Notifications { get; set; }
    }
}
