/*
 * Maps the beacon policy between the policy model objects and its compliance-database rows.
 * Targets, actions and rules are saved by writing or creating the main row and then deleting and
 * rewriting its child rows (filters, property values, target mappings), so a save replaces what
 * was stored; ToTarget, ToAction and ToRule rebuild model objects from those rows. Schedules are
 * held as XML through one shared serializer, and global and per-platform properties are upserted
 * by key. GetPolicy assembles the included rules, with the actions and targets they use, under the
 * newest BeaconPolicy row's revision.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Beacon.Data.Scheduling;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The beacon policy, read from and stored in the compliance database: targets (BeaconTarget with its filters
    /// and property values), actions (BeaconRuleAction with its property values) and rules (BeaconRule with its
    /// targets and its schedule as XML).
    /// </summary>
    public class BeaconPolicyLogic : IBeaconPolicyLogic
    {
        /// <summary>
        /// Filter kinds stored in BeaconTargetFilter.Kind. ToTarget switches on the same strings,
        /// so changing one leaves stored rows of the old kind unrecognised.
        /// </summary>
        private const string c_MachineName = "MachineName";
        private const string c_Subnet = "Subnet";
        private const string c_Device = "Device";
        private const string c_Site = "Site";
        private const string c_SiteSubnet = "SiteSubnet";
        /// <summary>
        /// Property keys that mark a target for the two target settings; a target has a setting
        /// when its value for the key is the string true.
        /// </summary>
        private const string c_IBMPVUTarget = "BIBMPVUManagedTarget";
        private const string c_VirtualClusterServerTarget = "BIBMPVUVirtualClusterServerTarget";

        /// <summary>
        /// One serializer is shared by every schedule read and write in the class.
        /// </summary>
        private static readonly XmlSerializer s_ScheduleSerializer = new XmlSerializer(typeof(Schedule));

        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public BeaconPolicyLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        private XpoSession Session
        {
            get { return m_DatabaseLayer.GetXpoSession(); }
        }

        public TargetCollection GetAllTargets()
        {
            var targets = new TargetCollection();
            // Targets are ordered by ID and built without their device, site or subnet mappings.
            targets.AddRange(Session.Query<BeaconTarget>().OrderBy(t => t.BeaconTargetID).ToList().Select(t => ToTarget(t, false)));
            return targets;
        }

        public TargetCollection GetAllTargets(bool excludeInternal)
        {
            var targets = new TargetCollection();
            // Here targets are ordered by name and include their mappings; internal targets are
            // dropped only when excludeInternal is true.
            targets.AddRange(Session.Query<BeaconTarget>().Where(t => !excludeInternal || !t.Internal).OrderBy(t => t.Name).ToList()
                .Select(t => ToTarget(t, true)));
            return targets;
        }

        public Target GetTarget(int targetID, bool withMappings)
        {
            // An unknown ID throws rather than returning null.
            BeaconTarget row = Session.GetObjectByKey<BeaconTarget>(targetID);
            if (row == null)
            {
                throw new InvalidOperationException(string.Format("Beacon target {0} does not exist.", targetID));
            }
            return ToTarget(row, withMappings);
        }

        public int SaveTarget(Target target)
        {
            // ID 0 means a new target, which is created visible; otherwise the stored row is
            // loaded and overwritten.
            BeaconTarget row = target.TargetID == 0 ? new BeaconTarget { Visible = true } : Session.GetObjectByKey<BeaconTarget>(target.TargetID);
            row.Name = target.Name;
            row.Description = target.Description;
            // Saved before the child rows, which read row.BeaconTargetID.
            Session.Save(row);

            // All old filters and property values are deleted and then rewritten from the model,
            // so anything absent from target is removed.
            DeleteAll(Session.Query<BeaconTargetFilter>().Where(f => f.BeaconTargetID == row.BeaconTargetID));
            DeleteAll(Session.Query<BeaconTargetPropertyValue>().Where(p => p.BeaconTargetID == row.BeaconTargetID));
            foreach (SimpleFilter filter in target.Filters.OfType<SimpleFilter>())
            {
                // Simple filters other than subnet filters are stored as machine-name filters with
                // object ID 0.
                SaveFilter(row.BeaconTargetID, filter is SubnetFilter ? c_Subnet : c_MachineName, filter.FilterValue, 0, filter.Include);
            }
            // Mappings keep their object ID and include flag, stored under the device, site or
            // site-subnet kind.
            target.MappedDevices.ForEach(m => SaveFilter(row.BeaconTargetID, c_Device, m.Name, m.ID, m.Include));
            target.MappedSites.ForEach(m => SaveFilter(row.BeaconTargetID, c_Site, m.Name, m.ID, m.Include));
            target.MappedSubnets.ForEach(m => SaveFilter(row.BeaconTargetID, c_SiteSubnet, m.Name, m.ID, m.Include));
            foreach (PropertyValue property in target.Properties)
            {
                Session.Save(new BeaconTargetPropertyValue { BeaconTargetID = row.BeaconTargetID, KeyName = property.Name, Value = property.Value });
            }
            // The ID is written back into the passed target as well as returned, so a new target
            // knows its key.
            target.TargetID = row.BeaconTargetID;
            return row.BeaconTargetID;
        }

        /// <summary>
        /// Child rows and rule mappings go before the target row itself; rules that named the
        /// target lose it but are kept.
        /// </summary>
        public void DeleteTarget(int targetID)
        {
            DeleteAll(Session.Query<BeaconTargetFilter>().Where(f => f.BeaconTargetID == targetID));
            DeleteAll(Session.Query<BeaconTargetPropertyValue>().Where(p => p.BeaconTargetID == targetID));
            DeleteAll(Session.Query<BeaconRuleBeaconTargetMapping>().Where(m => m.BeaconTargetID == targetID));
            DeleteAll(Session.Query<BeaconTarget>().Where(t => t.BeaconTargetID == targetID));
        }

        public List<BeaconAction> GetAllActions(bool excludeInternal)
        {
            return Session.Query<BeaconRuleAction>().Where(a => !excludeInternal || !a.Internal).OrderBy(a => a.Name).ToList()
                .Select(ToAction).ToList();
        }

        public BeaconAction GetAction(int actionID)
        {
            BeaconRuleAction row = Session.GetObjectByKey<BeaconRuleAction>(actionID);
            if (row == null)
            {
                throw new InvalidOperationException(string.Format("Beacon action {0} does not exist.", actionID));
            }
            return ToAction(row);
        }

        public int SaveAction(BeaconAction action)
        {
            // ID 0 creates a new action row; otherwise the stored one is overwritten and its
            // property values replaced below.
            BeaconRuleAction row = action.ActionID == 0 ? new BeaconRuleAction() : Session.GetObjectByKey<BeaconRuleAction>(action.ActionID);
            row.Name = action.Name;
            row.Description = action.Description;
            Session.Save(row);

            DeleteAll(Session.Query<BeaconRuleActionPropertyValue>().Where(p => p.BeaconRuleActionID == row.BeaconRuleActionID));
            foreach (PropertyValue property in action.Properties)
            {
                Session.Save(new BeaconRuleActionPropertyValue { BeaconRuleActionID = row.BeaconRuleActionID, KeyName = property.Name, Value = property.Value });
            }
            action.ActionID = row.BeaconRuleActionID;
            return row.BeaconRuleActionID;
        }

        public void DeleteAction(int actionID)
        {
            // An action still used by a rule is refused before any row is deleted, with a message
            // worded like a database foreign-key conflict.
            if (Session.Query<BeaconRule>().Any(r => r.BeaconRuleActionID == actionID))
            {
                throw new InvalidOperationException(
                    "The DELETE statement conflicted with the REFERENCE constraint \"FK_BeaconRule_BeaconRuleAction\": a rule uses the action.");
            }
            DeleteAll(Session.Query<BeaconRuleActionPropertyValue>().Where(p => p.BeaconRuleActionID == actionID));
            DeleteAll(Session.Query<BeaconRuleAction>().Where(a => a.BeaconRuleActionID == actionID));
        }

        public List<Rule> GetAllRules()
        {
            // Internal rules are always left out here, unlike targets and actions, where the
            // caller chooses.
            return Session.Query<BeaconRule>().Where(r => !r.Internal).OrderBy(r => r.RuleName).ToList().Select(ToRule).ToList();
        }

        public Rule GetRule(int ruleID)
        {
            BeaconRule row = Session.GetObjectByKey<BeaconRule>(ruleID);
            if (row == null)
            {
                throw new InvalidOperationException(string.Format("Beacon rule {0} does not exist.", ruleID));
            }
            return ToRule(row);
        }

        public int SaveRule(Rule rule)
        {
            BeaconRule row = rule.RuleID == 0 ? new BeaconRule() : Session.GetObjectByKey<BeaconRule>(rule.RuleID);
            // The action is looked up by name and must exist, or the call throws before the rule
            // row is changed.
            BeaconRuleAction action = Session.Query<BeaconRuleAction>().FirstOrDefault(a => a.Name == rule.ActionName);
            if (action == null)
            {
                throw new InvalidOperationException(string.Format("Beacon action '{0}' does not exist.", rule.ActionName));
            }
            // Target names that match no target are ignored.
            List<BeaconTarget> targets = Session.Query<BeaconTarget>().Where(t => rule.TargetNames.Contains(t.Name)).ToList();

            row.RuleName = rule.RuleName;
            row.Include = rule.Include;
            row.BeaconRuleActionID = action.BeaconRuleActionID;
            // The row's single target column holds the first returned target's ID, or 0 when none
            // match; the full list goes to the mapping rows below.
            row.BeaconTargetID = targets.Select(t => t.BeaconTargetID).FirstOrDefault();
            using (var writer = new StringWriter())
            {
                // A missing schedule is stored as an empty Schedule.
                s_ScheduleSerializer.Serialize(writer, rule.Schedule ?? new Schedule());
                row.BeaconScheduleData = writer.ToString();
            }
            Session.Save(row);

            // The rule's target mappings are replaced wholesale by the targets found above.
            DeleteAll(Session.Query<BeaconRuleBeaconTargetMapping>().Where(m => m.BeaconRuleID == row.BeaconRuleID));
            foreach (BeaconTarget target in targets)
            {
                Session.Save(new BeaconRuleBeaconTargetMapping { BeaconRuleID = row.BeaconRuleID, BeaconTargetID = target.BeaconTargetID });
            }
            rule.RuleID = row.BeaconRuleID;
            return row.BeaconRuleID;
        }

        public void DeleteRule(int ruleID)
        {
            DeleteAll(Session.Query<BeaconRuleBeaconTargetMapping>().Where(m => m.BeaconRuleID == ruleID));
            DeleteAll(Session.Query<BeaconRule>().Where(r => r.BeaconRuleID == ruleID));
        }

        public PropertyValueCollection GetGlobalProperties()
        {
            var properties = new PropertyValueCollection();
            properties.AddRange(m_DatabaseLayer.BeaconPolicyPropertyValue.GetAll().Select(p => new PropertyValue { Name = p.KeyName, Value = p.Value }));
            return properties;
        }

        /// <summary>
        /// Keys are upserted one by one; stored keys absent from the collection are kept, not
        /// deleted.
        /// </summary>
        public void SaveGlobalProperties(PropertyValueCollection properties)
        {
            foreach (PropertyValue property in properties)
            {
                // A key not yet stored gets a new row with a null value, which is set just below.
                BeaconPolicyPropertyValue row = m_DatabaseLayer.BeaconPolicyPropertyValue.GetByKeyName(property.Name) ?? new BeaconPolicyPropertyValue(property.Name, null);
                row.Value = property.Value;
                m_DatabaseLayer.BeaconPolicyPropertyValue.Save(row);
            }
        }

        public PlatformPropertyLookup<PropertyValue> GetPerPlatformIMProperties()
        {
            var lookup = new PlatformPropertyLookup<PropertyValue>();
            // Rows are loaded once in ID order and shared out to the platforms the lookup targets;
            // rows for any other platform are not returned.
            List<BeaconPolicyPlatformPropertyValue> rows = Session.Query<BeaconPolicyPlatformPropertyValue>().OrderBy(p => p.BeaconPolicyPlatformPropertyValueID).ToList();
            foreach (PlatformWithProperties<PropertyValue> platform in lookup.TargetedPlatforms)
            {
                platform.Properties.AddRange(rows.Where(r => r.Platform == platform.Platform).Select(r => new PropertyValue { Name = r.KeyName, Value = r.Value }));
            }
            return lookup;
        }

        public void SavePerPlatformIMProperties(PlatformPropertyLookup<PropertyValue> properties)
        {
            foreach (PlatformWithProperties<PropertyValue> platform in properties.TargetedPlatforms)
            {
                foreach (PropertyValue property in platform.Properties)
                {
                    // The row is found by platform and key, and an unknown pair gets a new row; as
                    // with global properties, nothing is deleted.
                    BeaconPolicyPlatformPropertyValue row = Session.Query<BeaconPolicyPlatformPropertyValue>().FirstOrDefault(p => p.Platform == platform.Platform && p.KeyName == property.Name)
                        ?? new BeaconPolicyPlatformPropertyValue { Platform = platform.Platform, KeyName = property.Name };
                    row.Value = property.Value;
                    Session.Save(row);
                }
            }
        }

        public Schedule GetAgentScheduleData()
        {
            // The schedule lives on the newest policy row; when no XML is stored, the result is a
            // new, empty Schedule.
            string xml = CurrentPolicy().AgentScheduleData;
            if (string.IsNullOrEmpty(xml))
            {
                return new Schedule();
            }
            using (var reader = new StringReader(xml))
            {
                return (Schedule)s_ScheduleSerializer.Deserialize(reader);
            }
        }

        public void SaveAgentScheduleData(Schedule schedule)
        {
            // Writes the serialized schedule into the newest policy row.
            BeaconPolicy policy = CurrentPolicy();
            using (var writer = new StringWriter())
            {
                s_ScheduleSerializer.Serialize(writer, schedule);
                policy.AgentScheduleData = writer.ToString();
            }
            m_DatabaseLayer.BeaconPolicy.Save(policy);
        }

        public TargetCollection GetIBMPVUTargets()
        {
            return TargetsWithProperty(c_IBMPVUTarget);
        }

        public TargetCollection GetVirtualClusterServerTargets()
        {
            return TargetsWithProperty(c_VirtualClusterServerTarget);
        }

        public void SaveTargetSetting(IEnumerable<int> ibmPVUTargetIDs, IEnumerable<int> virtualClusterServerTargetIDs)
        {
            // Each setting is replaced as a whole: its key is removed from every target and
            // written for the given IDs only.
            SetTargetProperty(c_IBMPVUTarget, ibmPVUTargetIDs.ToList());
            SetTargetProperty(c_VirtualClusterServerTarget, virtualClusterServerTargetIDs.ToList());
        }

        public Policy GetPolicy()
        {
            // The revision comes from the newest policy row, and only rules with Include set are
            // part of the policy.
            var policy = new Policy { RevisionNumber = CurrentPolicy().RevisionNumber };
            policy.Properties.AddRange(GetGlobalProperties());
            foreach (BeaconRule row in Session.Query<BeaconRule>().Where(r => r.Include).OrderBy(r => r.RuleName).ToList())
            {
                Rule rule = ToRule(row);
                policy.Rules.Add(rule);
                // Actions and targets shared by several rules are added once, matched by ID.
                if (rule.Action != null && !policy.Actions.Any(a => a.ActionID == rule.Action.ActionID))
                {
                    policy.Actions.Add(rule.Action);
                }
                // The rule's targets are found again by name, this time carrying their mappings.
                foreach (BeaconTarget target in Session.Query<BeaconTarget>().Where(t => rule.TargetNames.Contains(t.Name)).OrderBy(t => t.Name).ToList())
                {
                    if (!policy.Targets.Any(t => t.TargetID == target.BeaconTargetID))
                    {
                        policy.Targets.Add(ToTarget(target, true));
                    }
                }
            }
            return policy;
        }

        public void IncrementRevision()
        {
            // Bumps the revision on the newest policy row, the same row that CurrentPolicy reads.
            BeaconPolicy policy = m_DatabaseLayer.BeaconPolicy.GetAll().OrderByDescending(p => p.BeaconPolicyID).First();
            policy.RevisionNumber++;
            m_DatabaseLayer.BeaconPolicy.Save(policy);
        }

        private BeaconPolicy CurrentPolicy()
        {
            // The newest policy is the one with the highest BeaconPolicyID; with no policy rows,
            // First throws InvalidOperationException.
            return m_DatabaseLayer.BeaconPolicy.GetAll().OrderByDescending(p => p.BeaconPolicyID).First();
        }

        private TargetCollection TargetsWithProperty(string keyName)
        {
            // Only the value true marks a target; any other value leaves it out.
            var targetIDs = Session.Query<BeaconTargetPropertyValue>().Where(p => p.KeyName == keyName && p.Value == "true").Select(p => p.BeaconTargetID).ToList();
            var targets = new TargetCollection();
            targets.AddRange(Session.Query<BeaconTarget>().Where(t => targetIDs.Contains(t.BeaconTargetID)).OrderBy(t => t.Name).ToList().Select(t => ToTarget(t, false)));
            return targets;
        }

        private void SetTargetProperty(string keyName, List<int> targetIDs)
        {
            // Deletes the key on every target, then writes it for the given IDs, with duplicate
            // IDs written once.
            DeleteAll(Session.Query<BeaconTargetPropertyValue>().Where(p => p.KeyName == keyName));
            foreach (int targetID in targetIDs.Distinct())
            {
                Session.Save(new BeaconTargetPropertyValue { BeaconTargetID = targetID, KeyName = keyName, Value = "true" });
            }
        }

        private Target ToTarget(BeaconTarget row, bool withMappings)
        {
            var target = new Target
            {
                TargetID = row.BeaconTargetID,
                Name = row.Name,
                Description = row.Description,
                DeviceNamePattern = row.DeviceNamePattern,
                IPAddressPattern = row.IPAddressPattern
            };
            foreach (BeaconTargetFilter filter in Session.Query<BeaconTargetFilter>().Where(f => f.BeaconTargetID == row.BeaconTargetID).OrderBy(f => f.BeaconTargetFilterID).ToList())
            {
                // The map is built for every filter but used only for the three mapping kinds.
                var map = new TargetMap { ID = filter.ObjectID, Include = filter.Include, Name = filter.FilterValue };
                // Unknown kinds are skipped. Machine-name and subnet filters are always loaded,
                // while the mapping kinds are loaded only when withMappings is true.
                switch (filter.Kind)
                {
                    case c_MachineName:
                        target.Filters.Add(new MachineNameFilter { FilterValue = filter.FilterValue, Include = filter.Include });
                        break;
                    case c_Subnet:
                        target.Filters.Add(new SubnetFilter { FilterValue = filter.FilterValue, Include = filter.Include });
                        break;
                    case c_Device:
                        if (withMappings)
                        {
                            target.MappedDevices.Add(map);
                        }
                        break;
                    case c_Site:
                        if (withMappings)
                        {
                            target.MappedSites.Add(map);
                        }
                        break;
                    case c_SiteSubnet:
                        if (withMappings)
                        {
                            target.MappedSubnets.Add(map);
                        }
                        break;
                }
            }
            target.Properties.AddRange(Session.Query<BeaconTargetPropertyValue>().Where(p => p.BeaconTargetID == row.BeaconTargetID)
                .OrderBy(p => p.BeaconTargetPropertyValueID).ToList().Select(p => new PropertyValue { Name = p.KeyName, Value = p.Value }));
            return target;
        }

        private BeaconAction ToAction(BeaconRuleAction row)
        {
            var action = new BeaconAction
            {
                ActionID = row.BeaconRuleActionID,
                Name = row.Name,
                Description = row.Description,
                IsBuiltin = row.IsBuiltin
            };
            action.Properties.AddRange(Session.Query<BeaconRuleActionPropertyValue>().Where(p => p.BeaconRuleActionID == row.BeaconRuleActionID)
                .OrderBy(p => p.BeaconRuleActionPropertyValueID).ToList().Select(p => new PropertyValue { Name = p.KeyName, Value = p.Value }));
            return action;
        }

        private Rule ToRule(BeaconRule row)
        {
            var rule = new Rule
            {
                RuleID = row.BeaconRuleID,
                RuleName = row.RuleName,
                Include = row.Include,
                ActionName = Session.Query<BeaconRuleAction>().Where(a => a.BeaconRuleActionID == row.BeaconRuleActionID).Select(a => a.Name).FirstOrDefault()
            };
            var targetIDs = Session.Query<BeaconRuleBeaconTargetMapping>().Where(m => m.BeaconRuleID == row.BeaconRuleID).Select(m => m.BeaconTargetID).ToList();
            // Target names are listed in name order, not in mapping order.
            foreach (string targetName in Session.Query<BeaconTarget>().Where(t => targetIDs.Contains(t.BeaconTargetID)).OrderBy(t => t.Name).Select(t => t.Name))
            {
                rule.TargetNames.Add(targetName);
            }
            // The full action is loaded only when its row was found; a rule whose action ID
            // matches nothing gets null instead of an exception from GetAction.
            rule.Action = rule.ActionName == null ? null : GetAction(row.BeaconRuleActionID);
            // Without stored XML the Schedule property is left as the new Rule set it.
            if (!string.IsNullOrEmpty(row.BeaconScheduleData))
            {
                using (var reader = new StringReader(row.BeaconScheduleData))
                {
                    rule.Schedule = (Schedule)s_ScheduleSerializer.Deserialize(reader);
                }
            }
            return rule;
        }

        private void SaveFilter(int targetID, string kind, string value, int objectID, bool include)
        {
            Session.Save(new BeaconTargetFilter { BeaconTargetID = targetID, Kind = kind, FilterValue = value, ObjectID = objectID, Include = include });
        }

        /// <summary>
        /// The query is read into a list before deleting, so rows are not removed while it is being
        /// enumerated.
        /// </summary>
        private void DeleteAll<T>(IQueryable<T> rows)
        {
            foreach (T row in rows.ToList())
            {
                Session.Delete(row);
            }
        }
    }
}
