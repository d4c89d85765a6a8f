/*
 * Loads and saves the audit and deployment settings edited as one model: file scan, agent
 * schedule, inventory ARL revision, global beacon properties, beacon upgrade, IBM PVU scanning,
 * container scanning and agent upgrade. It also serves beacon group editing and the grid queries
 * used by these forms. GetIMSettings fills a fresh model by calling each getter in turn, and
 * SaveIMSettings calls the matching savers and then increments the policy revision. Policy data
 * goes through IBeaconPolicyLogic, and other rows are read and written through the inherited
 * DatabaseLayer and Session. Agent upgrade for chosen targets is stored as an internal beacon rule
 * and action pair: GetAgentUpgradeRuleId finds the pair, and SaveTargetsForAgentUpgrade creates,
 * updates or deletes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Welrotec.Common.Logging;
using Welrotec.LicenseManagement;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Actions;
using Welrotec.Web.Logic.Services.IMSettings.FileScans;
using Welrotec.Xpo;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.Impl.AgentPackage;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Services.IMSettings
{
    /// <summary>
    /// Service over the compliance database; DatabaseLayer, Session and CurrentOperatorID come from
    /// LogicServiceBase and are used directly throughout.
    /// </summary>
    public class IMSettingsService : LogicServiceBase<IIMSettingsService>, IIMSettingsService
    {
        private static readonly ILogger logger = LogManager.GetLogger<IMSettingsService>();
        private readonly IBeaconPolicyLogic beaconPolicyLogic;
        /// <summary>
        /// Value written to the action-type property of a new agent-upgrade action, and used as a
        /// bit mask when GetAgentUpgradeRuleId looks for that action.
        /// </summary>
        private static readonly int ACTIONTYPE_FOR_TARGETGROUP = 4;
        /// <summary>
        /// Property key on a beacon rule action that holds its action type; GetAgentUpgradeRuleId
        /// filters on it.
        /// </summary>
        private static readonly string ACTIONTYPE_PROP_NAME = "BDiscoveryOptionsActionType";
        /// <summary>
        /// Property key on the agent-upgrade action that holds the agent version to deploy;
        /// UpdateVersionToDeployInBeaconRuleAction rewrites it.
        /// </summary>
        private static readonly string AGENTUPGRADEVERSION_PROP_NAME = "BAgentUpgradeVersion";
        /// <summary>
        /// Name format whose {0} receives a Guid string in BuildRuleActionName, so each created
        /// action gets its own name.
        /// </summary>
        private static readonly string AGENTUPGRADEACTION_NAME = "AgentUpgradeAction_{0}";
        private static readonly string AGENTUPGRADERULE_NAME = "AgentUpgradeRule_{0}";
        /// <summary>
        /// Used only for the UniqueName keys of policy properties; GetIBMPVUScanSettings builds its
        /// own local instance under the same name.
        /// </summary>
        private readonly Welrotec.Beacon.Data.PolicySummary policySummary = new Welrotec.Beacon.Data.PolicySummary();
        private IActionsService m_actionsService;
        public IMSettingsService(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic, IActionsService actionsService)
            : base(databaseLayer)
        {
            // Only actionsService is checked for null; beaconPolicyLogic is stored unchecked, so a
            // null there fails only on first use.
            Ensure.ArgumentNotNull("actionsService", actionsService);
            this.beaconPolicyLogic = beaconPolicyLogic;
            m_actionsService = actionsService;
        }

        /// <summary>
        /// Retrieves the Audit and Deployment settings
        /// </summary>
        /// <returns>Audit and Deployment settings in view model</returns>
        public IMSettingsModel GetIMSettings()
        {
            var model = new IMSettingsModel();
            // Each getter fills its own part of the same model. GetInventoryARLVersionSettings
            // must run before LoadNotifications, because it sets the option state and current
            // revision that LoadNotifications compares.
            GetFileScanSettings(model);
            GetAgentScheduleSettings(model);
            GetInventoryARLVersionSettings(model);
            GetGlobalSettings(model);
            GetBeaconUpgradeSettings(model);
            GetIBMPVUScanSettings(model);
            GetContainerScanSettings(model);

            // A zero duration read from the stored schedule becomes 10 in the returned model only;
            // the stored schedule keeps zero until the model is saved back.
            if (model.ScheduleDetails.TimeDuration == 0)
            {
                model.ScheduleDetails.TimeDuration = 10;
            }

            // Must come before LoadNotifications, which queries alerts by model.VersionToDeploy;
            // that value is set here only when an active package exists.
            GetAgentVersionSettings(model);
            LoadNotifications(model);
            return model;
        }

        /// <summary>
        /// Save the Audit and Deployment settings
        /// </summary>
        /// <param name="model">Audit and Deployment settings</param>
        public void SaveIMSettings(IMSettingsModel model)
        {
            // The savers run one after another with nothing binding them together, so if one
            // throws, the parts already written stay written and the revision is not incremented.
            SaveFileScanSettings(model);
            SaveAgentScheduleSettings(model);
            SaveInventoryARLVersionSetting(model);
            SaveGlobalSettings(model);
            SaveBeaconUpgradeSettings(model);
            SaveIBMPVUScanSettings(model);
            SaveContainerScanSettings(model);
            SaveAgentUpgradeSettings(model);
			// Reached only after every saver above returns; the individual savers never increment
			// the revision themselves.
			beaconPolicyLogic.IncrementRevision();
        }

        protected void SaveGlobalSettings(IMSettingsModel model)
        {
            // Collection keyed by PolicySummary unique names and handed whole to
            // SaveGlobalProperties.
            var propertyValues = new Welrotec.Beacon.Data.PolicyModel.PropertyValueCollection();
            propertyValues.Add<int>(policySummary.BBeaconDownloadInterval.UniqueName, model.BeaconDownloadInterval);
            // The model holds the inverse of the policy flag: RestrictPolicyToTargetedDevicesOnly
            // true is saved as allow-for-non-targeted false, and GetGlobalSettings negates it back
            // on load.
            propertyValues.Add<bool>(policySummary.BBeaconAllowPolicyRequestforNonTargetedDevices.UniqueName, !model.RestrictPolicyToTargetedDevicesOnly);
            propertyValues.Add<bool>(policySummary.BIBMPVUEnableScanning.UniqueName, model.EnableIBMPVUScanning);
            propertyValues.Add<bool>(policySummary.BIBMPVUEnableVMWareScanning.UniqueName, model.EnableIBMPVUVMWareScanning);
            // A null interval leaves its key out of the collection instead of saving a null value.
            if (model.IBMPVUScanIntervalMinutes.HasValue)
            {
                propertyValues.Add<int?>(policySummary.BIBMPVUScanIntervalMinutes.UniqueName, model.IBMPVUScanIntervalMinutes);
            }
            beaconPolicyLogic.SaveGlobalProperties(propertyValues);
        }

        protected void GetGlobalSettings(IMSettingsModel model)
        {
            var propertyValues = beaconPolicyLogic.GetGlobalProperties();
            model.BeaconDownloadInterval = propertyValues.GetInt(policySummary.BBeaconDownloadInterval);
            model.RestrictPolicyToTargetedDevicesOnly = !propertyValues.GetBool(policySummary.BBeaconAllowPolicyRequestforNonTargetedDevices);
            model.EnableIBMPVUScanning = propertyValues.GetBool(policySummary.BIBMPVUEnableScanning);
            model.EnableIBMPVUVMWareScanning = propertyValues.GetBool(policySummary.BIBMPVUEnableVMWareScanning);
            // The stored scan interval is copied into the nullable model field that
            // SaveGlobalSettings writes back only when it has a value.
            model.IBMPVUScanIntervalMinutes = propertyValues.GetInt(policySummary.BIBMPVUScanIntervalMinutes);
            // Not a global policy property: it comes from a tenant setting, and SaveGlobalSettings
            // never writes it.
            model.EnableContainerFeature = IsContainerizationEnabled();
        }

        public void SetupModelForEdit(IMSettingsModel model)
        {
            // Null settings are replaced by empty models first, so the default-adding calls never
            // run on null.
            model.InclusionSettings = model.InclusionSettings ?? new FileScanModel();
            model.InclusionSettings.AddDefaultRootIfDirectoryListIsEmpty();
            model.ExclusionSettings = model.ExclusionSettings ?? new FileScanModel();
            model.ExclusionSettings.AddDefaultIfDirectoryListIsEmpty();
        }

        private void LoadNotifications(IMSettingsModel model)
        {
            // Alerts come from a stored procedure whose only parameter is the model's
            // VersionToDeploy.
            var notifications = Session.GetObjectsFromSproc<AlertInfo>("dbo.GetAlertsByAgentVersions", new OperandValue(model.VersionToDeploy));
            // The extra ARL alert gets an id one above the highest loaded AlertID, or 1 when none
            // are loaded; loaded ids 3 and 7 give 8.
            int id = notifications.ToList().Count() == 0 ? 1 : notifications.ToList().Max(i => i.AlertID) + 1;
            var list = notifications.ToList();

            // check if arl version upgrade is available
            if (model.SelectedMasterConfigurationFileOptionStateID == (int)MasterConfigurationFileOptionStateEnum.SelectedRevision
                && (model.CurrentInventoryARLVersion < GetLatestMasterConfigrationFileVersion()))
            {
                // Added only under the selected-revision option when the stored revision is older
                // than the newest available one; it has an empty message, is not ignored, and is
                // stamped with local time.
                list.Add(new AlertInfo { AlertID = id, AlertTypeName = AlertTypeEnum.NewClientARLAvailable.ToString(), AlertMessage = "", Ignored = false, CreationDate = DateTime.Now });
            }
            model.Notifications = NotificationModel.FillNotifications(list);
        }

        protected void GetFileScanSettings(IMSettingsModel model)
        {
            // The per-platform properties are read once and mapped onto the model's file-scan
            // parts by FileScanRetriever.
            var perPlatformProperties = beaconPolicyLogic.GetPerPlatformIMProperties();
            var service = new FileScanRetriever(perPlatformProperties);
            service.BindToModel(model);
        }

        protected void SaveFileScanSettings(IMSettingsModel model)
        {
            // FileScanPersistence writes the file-scan parts of the model through the same
            // beaconPolicyLogic.
            var service = new FileScanPersistence(beaconPolicyLogic);
            service.Save(model);
        }

        protected void GetContainerScanSettings(IMSettingsModel model)
        {
            bool outResult;
            // Enabled only when every targeted platform has the Docker-scan property and it parses
            // as true, case-insensitively. With Windows "True", Unix "true" and Osx lacking the
            // property, the result is false. If there are no targeted platforms, All returns true.
            // SingleOrDefault throws when a platform holds that property twice.
            model.EnableDockerScanning = beaconPolicyLogic.GetPerPlatformIMProperties()
                                                          .TargetedPlatforms.Select(tp => tp.Properties.SingleOrDefault(p => p.Name.Equals(policySummary.CTrackerPerformDockerInventoryScan.UniqueName)))
                                                          .All(p => p != null && bool.TryParse(p.Value, out outResult) && outResult != false);
        }

        protected void SaveContainerScanSettings(IMSettingsModel model)
        {
            // One single-element list is built and the same instance is assigned to Osx, Unix and
            // Windows, so all three platforms get one value.
            var perPlatformProperties = new Welrotec.Beacon.Data.PolicyModel.PlatformPropertyLookup<Beacon.Data.PolicyModel.PropertyValue>();
            // bool.ToString gives "True" or "False", which bool.TryParse in
            // GetContainerScanSettings reads back.
            var col = new List<Beacon.Data.PolicyModel.PropertyValue> { new Beacon.Data.PolicyModel.PropertyValue { Name = policySummary.CTrackerPerformDockerInventoryScan.UniqueName, Value = model.EnableDockerScanning.ToString() } };
            perPlatformProperties.Osx.Properties = col;
            perPlatformProperties.Unix.Properties = col;
            perPlatformProperties.Windows.Properties = col;
            beaconPolicyLogic.SavePerPlatformIMProperties(perPlatformProperties);
        }


        protected void GetAgentScheduleSettings(IMSettingsModel model)
        {
            // The shared schedule fields go into ScheduleDetails, and the rerun and catch-up
            // fields are mapped below.
            var schedule = beaconPolicyLogic.GetAgentScheduleData();
            BeaconUtils.MapScheduleToModel(schedule, model.ScheduleDetails);

            model.SuccessReRunStatus = schedule.NoRerunAfterSuccess;

            var timespan = schedule.DelayRerunAfterSuccess;

            // The unit is picked from the first non-zero component, checking minutes, then hours,
            // then days; the keys are 1 for minutes, 0 for hours and 2 for days, the same keys as
            // the switch in SaveAgentScheduleSettings. 90 minutes gives key 1 and duration 90. 1
            // day 3 hours has no minutes, so it gives key 0 and duration 27. Exactly 2 days gives
            // key 2 and duration 2.
            if (timespan.Minutes > 0)
            {
                model.RerunDeferTimeUnits.Key = 1;
                model.ReRunDeferDuration = (int)timespan.TotalMinutes;
            }
            else if (timespan.Hours > 0)
            {
                model.RerunDeferTimeUnits.Key = 0;
                model.ReRunDeferDuration = (int)timespan.TotalHours;
            }
            else if (timespan.Days > 0)
            {
                model.RerunDeferTimeUnits.Key = 2;
                model.ReRunDeferDuration = timespan.Days;
            }

            // Only CatchupWithin30Mins reads as true; every other catch-up mode reads as false.
            model.RunMissedEventStatus = schedule.Catchup == Welrotec.Beacon.Data.Scheduling.Schedule.CatchupMode.CatchupWithin30Mins;
        }

        protected void SaveAgentScheduleSettings(IMSettingsModel model)
        {
            // A new schedule is built rather than loading the stored one, so any field not set by
            // MapModelToSchedule or below keeps the Schedule default.
            Welrotec.Beacon.Data.Scheduling.Schedule schedule = new Welrotec.Beacon.Data.Scheduling.Schedule();
            BeaconUtils.MapModelToSchedule(model.ScheduleDetails, schedule);
            schedule.NoRerunAfterSuccess = model.SuccessReRunStatus;
            // The unit key becomes a TimeSpan: key 0 with 27 gives 27 hours, key 1 with 90 gives
            // 90 minutes, key 2 with 2 gives 2 days. Any other key saves a zero delay.
            switch (model.RerunDeferTimeUnits.Key)
            {
                case 0:
                    schedule.DelayRerunAfterSuccess = new TimeSpan(model.ReRunDeferDuration, 0, 0);
                    break;
                case 1:
                    schedule.DelayRerunAfterSuccess = new TimeSpan(0, model.ReRunDeferDuration, 0);
                    break;
                case 2:
                    schedule.DelayRerunAfterSuccess = new TimeSpan(model.ReRunDeferDuration, 0, 0, 0);
                    break;
                default:
                    schedule.DelayRerunAfterSuccess = new TimeSpan();
                    break;
            }
            // Unchecked saves NoCatchup, so only the two modes shown here are ever written.
            schedule.Catchup = model.RunMissedEventStatus ? Welrotec.Beacon.Data.Scheduling.Schedule.CatchupMode.CatchupWithin30Mins : Welrotec.Beacon.Data.Scheduling.Schedule.CatchupMode.NoCatchup;

            beaconPolicyLogic.SaveAgentScheduleData(schedule);
        }

        private void GetAgentVersionSettings(IMSettingsModel model)
        {
            // When no package is active, the platform list, VersionToDeploy and the deprecation KB
            // fields keep the model's defaults.
            AvailablePackage activePackage = GetActiveAvailablePackage();
            if (activePackage != null)
            {
                model.AgentUpgradePlatformsList = GetAllAgentSupportedPlatforms(activePackage.Version);
                model.VersionToDeploy = activePackage.Version;
                model.DeprecationKBName = activePackage.DeprecationKBNameNullable;
                model.DeprecationKBLink = activePackage.DeprecationKBLinkNullable;
            }

            model.UpgradeMode = GetAgentUpgradeModeType();
            // Takes the first of the distinct deprecated agent versions, or null when there are
            // none.
            model.DeprecatedVersion = GetDeprecatedVersion().FirstOrDefault();
        }

        public AgentUpgradeModeTypes GetAgentUpgradeModeType()
        {

            // An existing agent-upgrade rule means All. Otherwise any agent-upgrade package
            // flagged UseInAgentPolicy means ApproveAutomatically, and no such package means None.
            if (AgentUpgradeEnabledForTargets())
            {
                return AgentUpgradeModeTypes.All;
            }

            else
            {
                bool availablePackageUseInAgentPolicy = GetAllAgentUpgradeAvailablePackages()
                                                                .Where(x => x.UseInAgentPolicy == true).Count() > 0;
                if (!availablePackageUseInAgentPolicy)
                {
                    return AgentUpgradeModeTypes.None;
                }
                else
                {
                    return AgentUpgradeModeTypes.ApproveAutomatically;
                }
            }
        }

        private void SaveAgentUpgradeSettings(IMSettingsModel model)
        {
            // None disables the deploy version's packages and deletes the target rule.
            // ApproveAutomatically enables the changed platforms and also deletes the rule. All
            // enables the platforms and then creates or updates the rule from the target changes.
            if (model.UpgradeMode == AgentUpgradeModeTypes.None)
            {
                DisableAgentUpgradePlatforms(model);
                SaveTargetsForAgentUpgrade(model, clearAgentUpgradeForTargetsSettings: true);
            }
            else
            {
                EnableAgentUpgradePlatforms(model);
                if (model.UpgradeMode == AgentUpgradeModeTypes.All)
                {
                    SaveTargetsForAgentUpgrade(model, clearAgentUpgradeForTargetsSettings: false);
                }
                else
                {
                    SaveTargetsForAgentUpgrade(model, clearAgentUpgradeForTargetsSettings: true);
                }
            }
        }

        public Welrotec.Beacon.Data.AgentUpgradeVersionList GetAgentUpgradeVersions()
        {
            // The query behind the list is sorted by Version, descending, and keeps non-deprecated
            // agent-upgrade packages plus deprecated ones still used in agent policy.
            return new Welrotec.Beacon.Data.AgentUpgradeVersionList(GetAgentUpgradeVersionsQuery().ToList());
        }

        public AvailablePackage GetActiveAvailablePackage()
        {
            return DatabaseLayer.Procedures.GetActiveAvailablePackage();
        }

        public List<AgentUpgradePlatforms> GetAllAgentSupportedPlatforms(string p_version)
        {
            var list = new List<AgentUpgradePlatforms>();

            // One package per matching row; the result is sorted by the display label, which
            // already has its spaces replaced.
            var packages = GetAllAgentUpgradeAvailablePackages()
                .Where(x => x.Version.Equals(p_version));

            foreach (AvailablePackage temp in packages)
            {
                list.Add(new AgentUpgradePlatforms
                {
                    PackageID = temp.AvailablePackageID,
                    Platform = GetPlatformNameByPackage(temp.FullName),
                    UpgradeEnabled = temp.UseInAgentPolicy
                });
            }

            return list.OrderBy(p => p.Platform).ToList();
        }

        /// <summary>
        /// Maps a package full name to a short platform label by the first substring that matches,
        /// in the order checked; a name with no match is kept whole.
        /// </summary>
        private string GetPlatformNameByPackage(string p_platformFullName)
        {
            // desired format : Windows, HP-UX, Solaris (x86), Solaris (sparc), Mac OS X, Linux (x86_64), Linux (i386), AIX
            if (p_platformFullName.Contains("Upgrade for managed devices"))
            {
                p_platformFullName = "Windows";
            }

            else if (p_platformFullName.Contains("AIX"))
            {
                p_platformFullName = "AIX";
            }

            else if (p_platformFullName.Contains("HP-UX"))
            {
                p_platformFullName = "HP-UX";
            }

            else if (p_platformFullName.Contains("Linux (i386)"))
            {
                p_platformFullName = "Linux (i386)";
            }
            else if (p_platformFullName.Contains("Linux (x86_64)"))
            {
                p_platformFullName = "Linux (x86_64)";
            }
            else if (p_platformFullName.Contains("Mac OS X"))
            {
                p_platformFullName = "Mac OS X";
            }
            else if (p_platformFullName.Contains("Solaris (sparc)"))
            {
                p_platformFullName = "Solaris (sparc)";
            }
            else if (p_platformFullName.Contains("Solaris (x86)"))
            {
                p_platformFullName = "Solaris (x86)";
            }
            return p_platformFullName.Replace(" ", "\u00A0");
        }

        private bool IsContainerizationEnabled()
        {
            var complianceTenantSettingHelper = new ComplianceTenantSettingHelper(this.DatabaseLayer);
            // Read from the tenant settings through the helper as a bool.
            return complianceTenantSettingHelper.GetSettingValueBool(223);
        }

        private IQueryable<AvailablePackage> GetAgentUpgradeVersionsQuery()
        {
            // Non-deprecated agent-upgrade packages, plus deprecated packages of any type still
            // flagged UseInAgentPolicy; newest version first.
            return Session.Query<AvailablePackage>().Where(x => (x.AvailablePackageTypeID == 2 && x.IsDeprecated == false) || (x.IsDeprecated == true && x.UseInAgentPolicy == true)).OrderByDescending(x => x.Version);
        }

        private IQueryable<AvailablePackage> GetAllAgentUpgradeAvailablePackages()
        {
            // Agent-upgrade packages, deprecated or not; used by GetAgentUpgradeModeType and
            // GetAllAgentSupportedPlatforms.
            return Session.Query<AvailablePackage>().Where(x => x.AvailablePackageTypeID == 2);
        }

        private IQueryable<string> GetDeprecatedVersion()
        {
            // Distinct versions of deprecated agent-upgrade packages, unordered.
            return Session.Query<AvailablePackage>().Where(x => (x.AvailablePackageTypeID == 2 && x.IsDeprecated == true)).Select(x => x.Version).Distinct();
        }

        private void EnableAgentUpgradePlatforms(IMSettingsModel model)
        {
            // Only rows in Updated that are now enabled are passed on; rows switched off in the
            // grid are not disabled here, and Added rows are not read.
            if (model.AgentUpgradePlatformsChanges.HasChanges() && model.AgentUpgradePlatformsChanges.Updated.Count() > 0)
            {
                var updated = model.AgentUpgradePlatformsChanges.Updated.Where((p) => p.UpgradeEnabled == true).ToList();
                if (updated != null && updated.Count > 0)
                {
                    var list = updated.Select(p => p.PackageID).ToList();
                    AgentPackagePersistence persist = new AgentPackagePersistence(DatabaseLayer);
                    persist.EnableAgentUpgrade(list, false);
                }
            }
        }

        private void DisableAgentUpgradePlatforms(IMSettingsModel model)
        {
            AgentPackagePersistence persist = new AgentPackagePersistence(DatabaseLayer);
            // Disables by the model's deploy version rather than by the platforms changed in the
            // grid.
            persist.DisableAgentUpgrade(model.VersionToDeploy);
        }

        private bool AgentUpgradeEnabledForTargets()
        {
            // The presence of an agent-upgrade rule is the sole signal that upgrade mode All is in
            // effect.
            return GetAgentUpgradeRuleId() != null;
        }

        public IEnumerable<AgentUpgradeTargetsListModel> GetSelectedTargetsForAgentUpgrade(ListChanges<int> changes)
        {
            return GetTargetsForAgentUpgradeWithChanges(GetAgentUpgradeRuleId(), changes);
        }

        private IEnumerable<AgentUpgradeTargetsListModel> GetTargetsForAgentUpgradeWithChanges(int? agentUpgradeRuleID, ListChanges<int> changes)
        {
            // Registers a table-valued function, taking the rule id and the pending change list,
            // as the source for the next Query of this model; with no rule the id passed is null.
            Session.SetChangesTableFunction<AgentUpgradeTargetsListModel, int>("dbo.Grid_AgentUpgradeTargetsListByRuleID({0}, @Changes)", changes, agentUpgradeRuleID);
            return Session.Query<AgentUpgradeTargetsListModel>();
        }

        internal int? GetAgentUpgradeRuleId()
        {
            var result = (int?)null;

            // Joins actions to their property values and to the rules on the action id, then keeps
            // action-type values with no bits outside ACTIONTYPE_FOR_TARGETGROUP. "4" matches
            // because 4 & 4 is 4, while "5" fails because 5 & 4 is 4, not 5. Non-numeric values
            // make int.Parse throw. The first matching rule wins.
            var rule = (from b in DatabaseLayer.BeaconRuleAction.GetAll()
                        join p in DatabaseLayer.BeaconRuleActionPropertyValue.GetAll()
                        on b.BeaconRuleActionID equals p.BeaconRuleActionID
                        join r in DatabaseLayer.BeaconRule.GetAll()
                        on p.BeaconRuleActionID equals r.BeaconRuleActionID
                        where p.KeyName == ACTIONTYPE_PROP_NAME && p.Value == (int.Parse(p.Value) & ACTIONTYPE_FOR_TARGETGROUP).ToString()
                        select new Welrotec.Beacon.Data.PolicyModel.Rule { RuleID = r.BeaconRuleID })
                        .ToList().FirstOrDefault();

            if (rule != null)
            {
                result = rule.RuleID;
            }

            return result;
        }

        public IEnumerable<TargetSearchModel> SearchTargets(string searchText)
        {
            // Internal targets are excluded from the search source before the search text is
            // applied.
            return new SearchQueryable<TargetSearchModel>(Session.Query<TargetSearchModel>().Where(i => !i.Internal), searchText);
        }

        private void SaveTargetsForAgentUpgrade(IMSettingsModel model, bool clearAgentUpgradeForTargetsSettings)
        {
            // A fresh Guid is made on each call, but the names built from it are used only when a
            // new action and rule are created.
            var guid = Guid.NewGuid();
            var actionName = BuildRuleActionName(AGENTUPGRADEACTION_NAME, guid);
            var ruleName = BuildRuleActionName(AGENTUPGRADERULE_NAME, guid);
            var ruleID = GetAgentUpgradeRuleId();
            var agentUpgradeRuleAction = ruleID != null
                                    ? beaconPolicyLogic.GetRule(ruleID.Value)
                                    : null;

            // Clearing deletes the existing rule and its action and then returns, so target
            // changes in the model are not applied.
            if (clearAgentUpgradeForTargetsSettings)
            {
                if (agentUpgradeRuleAction != null)
                {
                    // The action id is read before the rule is deleted, because it is taken from
                    // the rule object.
                    var ruleActionID = agentUpgradeRuleAction.Action.ActionID;

                    // The rule goes first, since it refers to the action deleted on the next line.
                    beaconPolicyLogic.DeleteRule(agentUpgradeRuleAction.RuleID);

                    beaconPolicyLogic.DeleteAction(ruleActionID);
                }

                return;
            }

            // With pending target changes, a first save creates the action and rule, and later
            // saves rewrite the rule's target set.
            if (model.AgentUpgradeTargetsChanges.HasChanges())
            {
                if (agentUpgradeRuleAction == null)
                {
                    //New action is being created, create action
                    var newAction = new Welrotec.Beacon.Data.PolicyModel.BeaconAction
                    {
                        Name = actionName,
                        Description = "Description for Agent Upgrade Action"
                    };
                    // The new action carries the type value GetAgentUpgradeRuleId searches for,
                    // plus the version that UpdateVersionToDeployInBeaconRuleAction keeps current.
                    newAction.Properties.Add(new Beacon.Data.PolicyModel.PropertyValue { Name = ACTIONTYPE_PROP_NAME, Value = ACTIONTYPE_FOR_TARGETGROUP.ToString() });
                    newAction.Properties.Add(new Beacon.Data.PolicyModel.PropertyValue { Name = AGENTUPGRADEVERSION_PROP_NAME, Value = model.VersionToDeploy });
                    // Saved through the policy logic and then flagged Internal.
                    SaveBeaconRuleAction(newAction);

                    //Create new Rule
                    var beaconRule = new Welrotec.Beacon.Data.PolicyModel.Rule
                    {
                        RuleName = ruleName,
                        Include = false,
                        ActionName = newAction.Name,
                        ExternalId = guid,
                        Schedule = new Beacon.Data.Scheduling.Schedule()
                    };

                    // A new rule starts with the names of the Added target ids only; Removed ids
                    // have nothing to remove yet.
                    var ruleTargets = beaconPolicyLogic.GetAllTargets();
                    var targets = ruleTargets.Where(i => model.AgentUpgradeTargetsChanges.Added.Contains(i.TargetID)).Select(t => t.Name).Distinct();
                    var hashTarget = new HashSet<string>(targets);
                    beaconRule.TargetNames = hashTarget;
                    SaveBeaconRule(beaconRule);
                }
                else
                {
                    // All beacon targets are loaded into memory, so the joins and filters below
                    // run on that list.
                    var modelTargets = (from bt in DatabaseLayer.BeaconTarget.GetAll()
                                        select bt).ToList();

                    // The rule's current target names are mapped back to target rows to get their
                    // ids.
                    var targets = from i in modelTargets.Where(i => agentUpgradeRuleAction.TargetNames.Contains(i.Name))
                                  select new AgentUpgradeTargetsListModel
                                  {
                                      TargetId = i.BeaconTargetID,
                                      TargetName = i.Name,
                                      TargetDesc = i.Description,
                                      Internal = i.Internal
                                  };

                    // Added ids are turned into target names.
                    var addedTargetNames = from at in modelTargets
                                           join added in model.AgentUpgradeTargetsChanges.Added on at.BeaconTargetID equals added
                                           select at.Name;

                    // The final set is the added names plus the existing names whose ids are not
                    // in Removed. Existing {A, B} with C added and B removed gives {C, A}. An id
                    // both added and removed stays, since Removed is applied only to existing
                    // targets.
                    var targetNames = addedTargetNames.Union(
                                         from et in targets
                                         where !model.AgentUpgradeTargetsChanges.Removed.Any(i => et.TargetId == i)
                                         select et.TargetName).Distinct();

                    agentUpgradeRuleAction.TargetNames = new HashSet<string>(targetNames);

                    //Save the Rule
                    SaveBeaconRule(agentUpgradeRuleAction);
                    // The version is refreshed after the rule is saved, so a version change
                    // reaches the existing action.
                    UpdateVersionToDeployInBeaconRuleAction(agentUpgradeRuleAction.Action.ActionID, model.VersionToDeploy);
                }
            }
            else if (agentUpgradeRuleAction != null)
            {
                //there are no changes so just update the RuleAction with the current version
                var beaconRuleAction = beaconPolicyLogic.GetAction(agentUpgradeRuleAction.Action.ActionID);
                // The action is reloaded by id, and only its version property is rewritten.
                UpdateVersionToDeployInBeaconRuleAction(beaconRuleAction.ActionID, model.VersionToDeploy);
            }
        }

        private string BuildRuleActionName(string nameFormatStr, Guid guid)
        {
            // The Guid string fills the {0} placeholder of the format.
            return string.Format(nameFormatStr, guid.ToString());
        }

        private void SaveBeaconRuleAction(Welrotec.Beacon.Data.PolicyModel.BeaconAction beaconAction)
        {
            // The policy logic saves the action; the row is then fetched by its Guid-based name
            // and flagged Internal.
            beaconPolicyLogic.SaveAction(beaconAction);

            BeaconRuleAction ruleAction = DatabaseLayer.BeaconRuleAction.GetByName(beaconAction.Name);
            ruleAction.Internal = true;
            DatabaseLayer.BeaconRuleAction.Save(ruleAction);
        }

        private void SaveBeaconRule(Welrotec.Beacon.Data.PolicyModel.Rule beaconRule)
        {
            // SaveRule returns the new rule id, which is used to reload the stored row and set
            // Internal on it.
            var ruleID = beaconPolicyLogic.SaveRule(beaconRule);

            BeaconRule rule = DatabaseLayer.BeaconRule.GetByID(ruleID);
            rule.Internal = true;
            DatabaseLayer.BeaconRule.Save(rule);
        }

        private void UpdateVersionToDeployInBeaconRuleAction(int actionID, string versionToDeploy)
        {
            // Only an existing version property is changed; an action without one is left as is,
            // and none is created.
            var agentVersion = DatabaseLayer.Session.Query<BeaconRuleActionPropertyValue>()
                                                    .Where(x => x.KeyName.Equals(AGENTUPGRADEVERSION_PROP_NAME)
                                                          && x.BeaconRuleActionID == actionID).FirstOrDefault();
            if (agentVersion != null)
            {
                agentVersion.Value = versionToDeploy;
                DatabaseLayer.BeaconRuleActionPropertyValue.Save(agentVersion);
            }
        }

        public IEnumerable<AvailablePackage> GetAvailableManualAgents()
        {
            // Agent packages that have a web UI URL and are not deprecated.
            return Session.Query<AvailablePackage>()
                         .Where(ap => ap.AvailablePackageTypeID == (int)AvailablePackageType.Agent
                                 && ap.WebUIRelativeURL != string.Empty
                                 && ap.IsDeprecated == false);
        }

        #region Inventory ARL version

        protected void GetInventoryARLVersionSettings(IMSettingsModel model)
        {
            // Either the stored selection or an unsaved LatestRevision default with revision 0.
            var masterConfigurationFileSelection = GetMasterConfigurationFileSelection();
            model.InventoryARLOptionState = masterConfigurationFileSelection.MasterConfigurationFileOptionStateID;
            model.SelectedMasterConfigurationFileOptionStateID = masterConfigurationFileSelection.MasterConfigurationFileOptionStateID;
            // A stored revision above 0 is shown as-is. Otherwise the newest available revision is
            // used, which is 0 when none exist.
            if (masterConfigurationFileSelection.Revision > 0)
            {
                model.CurrentInventoryARLVersion = masterConfigurationFileSelection.Revision;
                model.SelectedInventoryARLVersion = masterConfigurationFileSelection.Revision;
            }

            else
            {
                int revision = GetLatestMasterConfigrationFileVersion();
                model.CurrentInventoryARLVersion = revision;
                model.SelectedInventoryARLVersion = revision;
            }
        }

        public IEnumerable<MasterConfigurationFileVersionListModel> GetAllMasterConfigrationFileVersion()
        {
            // Points the model type at this database object, so the query below reads the grid
            // source.
            XpoSessionHelper.OverrideTableName<MasterConfigurationFileVersionListModel>((DevExpress.Xpo.Session)Session, "dbo.Grid_MasterConfigurationFileVersionListModel");
            return Session.Query<MasterConfigurationFileVersionListModel>();
        }

        public IList<MasterConfigurationFileOptionStateI18N> GetMasterConfigurationFileOptionStates()
        {
            return DatabaseLayer.Session.Query<MasterConfigurationFileOptionStateI18N>().ToList();
        }

        public MasterConfigurationFileSelection GetMasterConfigurationFileSelection()
        {
            // Only the first stored row is used; with none, an unsaved LatestRevision selection is
            // returned.
            var optionSaved = DatabaseLayer.MasterConfigurationFileSelection.GetAll().FirstOrDefault();
            if (optionSaved == null)
            {
                optionSaved = new MasterConfigurationFileSelection() { MasterConfigurationFileOptionStateID = (int)MasterConfigurationFileOptionStateEnum.LatestRevision };
            }

            return optionSaved;
        }

        public int GetLatestMasterConfigrationFileVersion()
        {
            // Newest revision number, or 0 when there are no versions.
            var masterConfigurationFileVersionListModel = GetAllMasterConfigrationFileVersion().OrderByDescending(x => x.Revision).FirstOrDefault();
            if (masterConfigurationFileVersionListModel == null)
            {
                return 0;
            }
            return masterConfigurationFileVersionListModel.Revision;
        }

        public byte[] GetInventorySettingsFile(int selectedRevision)
        {
            var provider = new Welrotec.Beacon.Data.InventorySettingsProvider.SettingsProcessor(DatabaseLayer);

            // Builds the inventory settings for the given revision in file form.
            return provider.GetInventorySettingsFile(selectedRevision, Welrotec.Beacon.Data.InventorySettingsProvider.InventorySettingType.File);
        }

        protected void SaveInventoryARLVersionSetting(IMSettingsModel model)
        {
            // The selection row is reused if stored; otherwise the default from
            // GetMasterConfigurationFileSelection becomes a new row.
            var masterConfigurationFileSelection = GetMasterConfigurationFileSelection();
            // Under the latest-revision option, this newest revision at save time is what gets
            // stored, and later reads return it while it stays above 0.
            int revision = GetLatestMasterConfigrationFileVersion();
            var user = GetCurrentOperator();
            masterConfigurationFileSelection.MasterConfigurationFileOptionStateID = model.InventoryARLOptionState;
            masterConfigurationFileSelection.UpdatedDate = DateTime.Now;
            masterConfigurationFileSelection.UpdatedBy = user.OperatorLogin;
            if (model.InventoryARLOptionState == (int)MasterConfigurationFileOptionStateEnum.SelectedRevision)
            {
                // Under the selected-revision option, the revision the user picked is stored
                // unchanged.
                masterConfigurationFileSelection.Revision = model.SelectedInventoryARLVersion;
            }

            else
            {
                masterConfigurationFileSelection.Revision = revision;
            }

            DatabaseLayer.MasterConfigurationFileSelection.Save(masterConfigurationFileSelection);
        }

        private ComplianceOperator GetCurrentOperator()
        {
            var user = DatabaseLayer.ComplianceOperator.GetByID(CurrentOperatorID);
            return user;
        }

        #endregion

        protected void GetIBMPVUScanSettings(IMSettingsModel model)
        {
            // Reflects only the current license, not anything saved in the policy.
            model.IsIBMLicensed = License.CurrentLicense.PurlBladeIBM.Available;
            // Managed targets are sorted by name, and only their ids are kept.
            model.ManagedTargets = beaconPolicyLogic.GetIBMPVUTargets()
                      .OrderBy(t => t.Name)
                      .Select(t => new IBMPVUManagedTarget { TargetId = t.TargetID })
                      .ToList();

            model.ManagedVirtualClusterServerTargets = beaconPolicyLogic.GetVirtualClusterServerTargets()
                                                                        .OrderBy(t => t.Name)
                                                                        .Select(t => new VirtualClusterServerTargets { TargetId = t.TargetID })
                                                                        .ToList();

            // An empty list gets one default entry with a null TargetId, so the model never
            // carries an empty list here.
            if (model.ManagedTargets.Count == 0)
                model.ManagedTargets.Add(new IBMPVUManagedTarget());

            if (model.ManagedVirtualClusterServerTargets.Count == 0)
                model.ManagedVirtualClusterServerTargets.Add(new VirtualClusterServerTargets());

            var policySummary = new Beacon.Data.PolicySummary();

            // Ids of targets whose adoption property reads "false" in any letter case.
            var haveBeaconTargetPropertyDisabled = DatabaseLayer.BeaconTargetPropertyValue.GetAll().Where(
                prop => prop.KeyName == policySummary.BAdoptionPerformAdoption.UniqueName && prop.Value.Equals(false.ToString(), StringComparison.InvariantCultureIgnoreCase)
            ).Select(prop => prop.BeaconTargetID);

            var haveNewBeaconTarget = DatabaseLayer.BeaconTarget.GetAll().Select(t => t.BeaconTargetID);
            // Every target id minus those ids; targets with no adoption property count as allowed.
            // Targets 1, 2 and 3, with 2 set to "False", give [1, 3].
            var IBMPVUUpgradeAllowedTarget = haveNewBeaconTarget.Except(haveBeaconTargetPropertyDisabled);
            model.AdoptionAllowedManagedTargetKeys = IBMPVUUpgradeAllowedTarget.ToList();
        }

        protected void SaveIBMPVUScanSettings(IMSettingsModel model)
        {
            // A disabled scan sends an empty id list, so the saved target setting holds no targets
            // of that kind.
            var ibmPVUManagedTargetIds = model.EnableIBMPVUScanning
                ? model.ManagedTargets.Select(t => t.TargetId.Value)
                : Enumerable.Empty<int>();

            var ibmPVUVMWareTargetIds = model.EnableIBMPVUVMWareScanning
                                        ? model.ManagedVirtualClusterServerTargets.Select(t => t.TargetId.Value)
                                        : Enumerable.Empty<int>();

            beaconPolicyLogic.SaveTargetSetting(ibmPVUManagedTargetIds, ibmPVUVMWareTargetIds);
            // After saving, empty lists are padded with one default entry, the same as
            // GetIBMPVUScanSettings, so the caller's model has the same shape as after a load.
            if (model.ManagedTargets.Count == 0)
            {
                model.ManagedTargets.Add(new IBMPVUManagedTarget());
            }

            if (model.ManagedVirtualClusterServerTargets.Count == 0)
            {
                model.ManagedVirtualClusterServerTargets.Add(new VirtualClusterServerTargets());
            }
        }

        public IEnumerable<BeaconGroupsListModel> GetBeaconGroupList()
        {
            List<BeaconGroupsListModel> result = new List<BeaconGroupsListModel>();
            // The query result replaces the empty list made above.
            result = (from b in DatabaseLayer.BeaconGroup.GetAll()
                      select new BeaconGroupsListModel
                      {
                          BeaconGroupID = b.BeaconGroupID,
                          Name = b.Name,
                          Description = b.Description
                      }
                      ).ToList();
            return result;
        }
        #region Beacon groups Beacons

        public IEnumerable<BeaconGroupBeaconsListModel> GetSelectedBeaconsForBeaconGroup(int? beaconGroupID, ListChanges<int> changes)
        {
            // Same change-table pattern as the agent-upgrade target grid, keyed by beacon group
            // id.
            return GetBeaconsForBeaconGroupWithChanges(beaconGroupID, changes);
        }

        private IEnumerable<BeaconGroupBeaconsListModel> GetBeaconsForBeaconGroupWithChanges(int? beaconGroupID, ListChanges<int> changes)
        {
            Session.SetChangesTableFunction<BeaconGroupBeaconsListModel, int>("dbo.Grid_BeaconGroupBeaconsListByBeaconGroupID({0}, @Changes)", changes, beaconGroupID);
            return Session.Query<BeaconGroupBeaconsListModel>();
        }

        public IEnumerable<BeaconSearchModel> SearchBeaconGroupBeacon(string searchText)
        {
            // Beacons already mapped to any group, loaded into memory.
            var assignedBeacons = DatabaseLayer.BeaconGroupBeaconMapping.GetAll()
                                               .Distinct()
                                               .ToList()
                                               .Select(i => i.BeaconID);

            // The search offers only beacons not yet assigned to a group.
            var result = new SearchQueryable<BeaconSearchModel>(Session.Query<BeaconSearchModel>()
                    .Where(i => !assignedBeacons.Contains(i.BeaconID)), searchText);

            return result;
        }
        #endregion

        #region Beacon Groups targets

        public IEnumerable<BeaconGroupTargetsListModel> GetSelectedTargetsForBeaconGroup(int? beaconGroupID, ListChanges<int> changes)
        {
            return GetTargetsForBeaconGroupWithChanges(beaconGroupID, changes);
        }

        private IEnumerable<BeaconGroupTargetsListModel> GetTargetsForBeaconGroupWithChanges(int? beaconGroupID, ListChanges<int> changes)
        {
            // Registers the group's targets table function with the pending changes as the next
            // query source.
            Session.SetChangesTableFunction<BeaconGroupTargetsListModel, int>("dbo.Grid_BeaconGroupTargetsListByBeaconGroupID({0}, @Changes)", changes, beaconGroupID);
            return Session.Query<BeaconGroupTargetsListModel>();
        }
        #endregion
        #region BeaconGroup

        public BeaconGroupEditModel GetBeaconGroupForEdit(int beaconGroupId)
        {
            // Only name and description are copied; member beacons and targets come through the
            // grid queries.
            var beaconGroup = DatabaseLayer.BeaconGroup.GetByID(beaconGroupId);
            return new BeaconGroupEditModel
            {
                BeaconGroupID = beaconGroupId,
                Name = beaconGroup.Name,
                Description = beaconGroup.Description
            };
        }

        public bool IsBeaconGroupNameUnique(string beaconGroupName, int beaconGroupID)
        {
            // Case-insensitive by upper-casing both sides, ignoring the group's own id: "Lab"
            // against an existing "LAB" with another id is not unique. An id of 0 compares against
            // every group.
            var result = DatabaseLayer.BeaconGroup.GetAll().Any(x => x.Name.ToUpper() == beaconGroupName.ToUpper() && x.BeaconGroupID != beaconGroupID);
            return !result;
        }

        public void DeleteBeaconGroup(int beaconGroupID)
        {
            DeleteOrSaveBeaconGroup(beaconGroupID, null);
        }

        public void SaveBeaconGroup(BeaconGroupEditModel beaconGroup)
        {
            DeleteOrSaveBeaconGroup(null, beaconGroup);
        }

        /// <summary>
        /// A non-null id means delete, and anything else means save; the revision is incremented in
        /// both cases.
        /// </summary>
        private void DeleteOrSaveBeaconGroup(int? beaconGroupID, BeaconGroupEditModel beaconGroup)
        {
            if (beaconGroupID != null)
            {
                DoDeleteBeaconGroup(beaconGroupID.Value);
            }
            else
            {
                DoSaveBeaconGroup(beaconGroup);
            }
            beaconPolicyLogic.IncrementRevision();
        }

        private void DoDeleteBeaconGroup(int beaconGroupID)
        {
            // Beacon and target mappings are removed before the group row they refer to.
            DatabaseLayer.BeaconGroupBeaconMapping.RemoveAllByBeaconGroupID(beaconGroupID);
            DatabaseLayer.BeaconGroupBeaconTargetMapping.RemoveAllByBeaconGroupID(beaconGroupID);
            DatabaseLayer.BeaconGroup.RemoveByID(beaconGroupID);
        }

        private void DoSaveBeaconGroup(BeaconGroupEditModel beaconGroup)
        {
            var bGroup = new BeaconGroup();
            // Id 0 means a new group; any other id loads the stored group for update.
            if (beaconGroup.BeaconGroupID != 0)
            {
                bGroup = DatabaseLayer.BeaconGroup.GetByID(beaconGroup.BeaconGroupID);
            }
            bGroup.Description = beaconGroup.Description;
            bGroup.Name = beaconGroup.Name;
            DatabaseLayer.BeaconGroup.Save(bGroup);
            // The saved id is written back to the model, so the procedure calls below use it even
            // for a new group, and the caller sees it too.
            beaconGroup.BeaconGroupID = bGroup.BeaconGroupID;

            if (beaconGroup.BeaconGroupBeaconsChanges.HasChanges())
            {
                var added = beaconGroup.BeaconGroupBeaconsChanges.Added.ToArray();
                var removed = beaconGroup.BeaconGroupBeaconsChanges.Removed.ToArray();

                if (added.Count() > 0) // Assign group to the Beacon
                {
                    // Added beacons get this group's id and removed ones get null. Added runs
                    // first, so an id in both lists ends with no group.
                    DatabaseLayer.Procedures.BeaconGroupBeaconsUpdateForAll(added, beaconGroup.BeaconGroupID);
                }
                if (removed.Count() > 0) // remove group from the Beacon
                {
                    DatabaseLayer.Procedures.BeaconGroupBeaconsUpdateForAll(removed, null);
                }
            }

            if (beaconGroup.BeaconGroupTargetsChanges.HasChanges())
            {
                var added = beaconGroup.BeaconGroupTargetsChanges.Added.ToArray();
                var removed = beaconGroup.BeaconGroupTargetsChanges.Removed.ToArray();

                if (added.Count() > 0) // Assign group to the target
                {
                    // Same as for beacons: added targets get the group id, removed ones get null,
                    // and the null write runs last.
                    DatabaseLayer.Procedures.BeaconGroupTargetsUpdateForAll(added, beaconGroup.BeaconGroupID);
                }
                if (removed.Count() > 0) // remove group from the target
                {
                    DatabaseLayer.Procedures.BeaconGroupTargetsUpdateForAll(removed, null);
                }
            }
        }
        #endregion

        protected void GetBeaconUpgradeSettings(IMSettingsModel model)
        {
            // -1 means no approved package is stored.
            model.ApprovedBeaconVersion = GetApprovedBeaconVersionID();
            model.LatestBeaconVersion = GetLatestBeaconVersionID();
        }

        public Welrotec.Beacon.Data.BeaconUpgradeVersionList GetBeaconUpgradeVersions()
        {
            // Built from every available package row; which ones count as beacon versions is
            // decided by BeaconUpgradeVersionList.
            return new Welrotec.Beacon.Data.BeaconUpgradeVersionList(DatabaseLayer.AvailablePackage.GetAll());
        }

        public int GetApprovedBeaconVersionID()
        {
            // Needs at least one policy row, since First throws when there is none; only the first
            // row is used.
            var policy = DatabaseLayer.BeaconPolicy.GetAll().First();
            if (policy.IsApprovedBeaconPackageIDNull)
            {
                return -1;
            }

            return policy.ApprovedBeaconPackageID;
        }

        public string GetLatestBeaconVersionID()
        {
            var beaconUpgradeVersionList = GetBeaconUpgradeVersions();
            if (beaconUpgradeVersionList.Count() > 0)
            {
                // The first entry's version string in the list's own order, or empty when the list
                // has none.
                return beaconUpgradeVersionList.First().FullVersionString;
            }
            return string.Empty;
        }

        protected void SaveBeaconUpgradeSettings(IMSettingsModel model)
        {
            // The same first policy row that GetApprovedBeaconVersionID reads.
            var policy = DatabaseLayer.BeaconPolicy.GetAll().First();
            // -1 is stored as a null package id, which GetApprovedBeaconVersionID reports as -1
            // again.
            if (model.ApprovedBeaconVersion == -1)
                policy.IsApprovedBeaconPackageIDNull = true;
            else
                policy.ApprovedBeaconPackageID = model.ApprovedBeaconVersion;

            DatabaseLayer.BeaconPolicy.Save(policy);
        }
    }
}
