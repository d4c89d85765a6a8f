/*
 * Maps beacon policy rules to RulesEditModel and back, and loads, saves and deletes them through
 * the beacon policy logic. Target names are copied between the rule's TargetNames collection and
 * the model's string array. The include flag is held as key 0 for include and 1 for exclude, and
 * schedules are converted with BeaconUtils.
 */
using Welrotec.Beacon.Data;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Beacon.Data.Scheduling;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;

namespace Welrotec.Web.Logic.Persistence
{
    public class BeaconRulePersistenceStrategy :
        BeaconRelatedPersistenceStrategyBase<RulesEditModel, Rule>
    {
        public BeaconRulePersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        { }

        protected override Rule DoLoad(int key)
        {
            return _BeaconPolicyLogic.GetRule(key);
        }

        protected override void DoSave(RulesEditModel model, Rule obj)
        {
            // The ID returned by SaveRule is written back onto the model, so the model carries the
            // rule's ID after saving.
            model.RuleID = _BeaconPolicyLogic.SaveRule(obj);
        }

        protected override void MapToModel(Welrotec.Beacon.Data.PolicyModel.Rule rule, RulesEditModel model)
        {
            // Initialize runs first, so the values set below take precedence over whatever it
            // sets.
            model.Initialize();
            model.RuleName = rule.RuleName;
            model.RuleID = rule.RuleID;
            int i = 0;
            // The array is sized to the target count and filled in the collection's order.
            model.TargetName = new string[rule.TargetNames.Count];
            foreach (string targetName in rule.TargetNames)
            {
                model.TargetName.SetValue(targetName, i++);
            }

            model.StatusVal.Key = rule.Include == true ? 0 : 1;
            BeaconUtils.MapScheduleToModel(rule.Schedule, model.ScheduleDetails);
            // A null or empty ActionName leaves the model's value as it was after Initialize.
            if (!string.IsNullOrEmpty(rule.ActionName))
            {
                model.ActionName = rule.ActionName;
            }

        }

        protected override void MapFromModel(RulesEditModel model, Rule rule)
        {
            rule.RuleName = model.RuleName;
            rule.RuleID = model.RuleID;
            rule.Include = model.StatusVal.Key == 0 ? true : false;
            // Clearing first makes the rule's targets exactly the model's array, in the same
            // order.
            rule.TargetNames.Clear();
            foreach (string targetName in model.TargetName)
            {
                rule.TargetNames.Add(targetName);
            }
            // A fresh Schedule replaces the old one, so no earlier schedule settings carry over
            // into the mapped values.
            rule.Schedule = new Schedule();
            BeaconUtils.MapModelToSchedule(model.ScheduleDetails, rule.Schedule);
            rule.ActionName = model.ActionName;
            
        }

        protected override void DoDelete(int recordID)
        {
            _BeaconPolicyLogic.DeleteRule(recordID);
        }
    }
}
