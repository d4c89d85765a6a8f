using System.Collections.Generic;
using Welrotec.Beacon.Data.PolicyModel;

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
        /// Raises the policy's revision, so that the beacons download the changed policy.
        /// </summary>
        void IncrementRevision();
    }
}
