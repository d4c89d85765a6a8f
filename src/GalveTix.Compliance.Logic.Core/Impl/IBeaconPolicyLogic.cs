using System.Collections.Generic;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Beacon.Data.Scheduling;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The policy that the inventory beacons follow: its targets, actions and rules, its global properties and its revision.
    /// </summary>
    public interface IBeaconPolicyLogic
    {
        /// <summary>
        /// The targets of the policy, as stored.
        /// </summary>
        TargetCollection GetAllTargets();

        /// <summary>
        /// The targets of the policy with their filters, mappings and properties; without the internal ones where asked.
        /// </summary>
        TargetCollection GetAllTargets(bool excludeInternal);

        Target GetTarget(int targetID, bool withMappings);

        /// <summary>
        /// Stores the target (a new one where its ID is 0) and gives its ID.
        /// </summary>
        int SaveTarget(Target target);

        void DeleteTarget(int targetID);

        List<BeaconAction> GetAllActions(bool excludeInternal);

        BeaconAction GetAction(int actionID);

        /// <summary>
        /// Stores the action (a new one where its ID is 0) and gives its ID.
        /// </summary>
        int SaveAction(BeaconAction action);

        void DeleteAction(int actionID);

        /// <summary>
        /// The rules of the policy, with their targets' and actions' names.
        /// </summary>
        List<Rule> GetAllRules();

        Rule GetRule(int ruleID);

        /// <summary>
        /// Stores the rule (a new one where its ID is 0) and gives its ID.
        /// </summary>
        int SaveRule(Rule rule);

        void DeleteRule(int ruleID);

        /// <summary>
        /// The policy's global property values.
        /// </summary>
        PropertyValueCollection GetGlobalProperties();

        /// <summary>
        /// Stores the global property values, each in the place of the stored value of its name.
        /// </summary>
        void SaveGlobalProperties(PropertyValueCollection properties);

        /// <summary>
        /// The inventory agent's policy property values by platform.
        /// </summary>
        PlatformPropertyLookup<PropertyValue> GetPerPlatformIMProperties();

        /// <summary>
        /// Stores the inventory agent's property values of each platform, each in the place of the stored value of its name.
        /// </summary>
        void SavePerPlatformIMProperties(PlatformPropertyLookup<PropertyValue> properties);

        /// <summary>
        /// The inventory agent's schedule.
        /// </summary>
        Schedule GetAgentScheduleData();

        void SaveAgentScheduleData(Schedule schedule);

        /// <summary>
        /// The targets whose devices are scanned for IBM PVU.
        /// </summary>
        TargetCollection GetIBMPVUTargets();

        /// <summary>
        /// The targets whose virtual cluster servers are scanned for IBM PVU.
        /// </summary>
        TargetCollection GetVirtualClusterServerTargets();

        /// <summary>
        /// Makes exactly the targets of the IDs the IBM PVU targets and the virtual cluster server targets.
        /// </summary>
        void SaveTargetSetting(IEnumerable<int> ibmPVUTargetIDs, IEnumerable<int> virtualClusterServerTargetIDs);

        /// <summary>
        /// The policy that the beacons download: the enabled rules, each with its action and targets, and the global properties.
        /// </summary>
        Policy GetPolicy();

        /// <summary>
        /// Raises the policy's revision, so that the beacons download the changed policy.
        /// </summary>
        void IncrementRevision();
    }
}
