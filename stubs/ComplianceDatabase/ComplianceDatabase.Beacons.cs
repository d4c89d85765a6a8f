// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and table functions of the inventory beacons, their subnets,
// groups and properties, and of the beacon policy's targets, actions and rules and their runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Web.Data.ViewModels.Beacons.IMSettings;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterBeacons()
        {
            XpoSession.RegisterView(session => session.Query<Beacon>().OrderBy(b => b.BeaconName).ToList().Select(b => new BeaconListModel
            {
                BeaconID = b.BeaconID,
                BeaconName = b.BeaconName,
                IsEnabled = b.BeaconStatus,
                ActivityStatusID = b.ActivityStatusID,
                LastKnownActivityTime = b.LastKnownActivityTimeNullable ?? DateTime.MinValue,
                CurrentPolicyRevisionNo = b.CurrentPolicyRevisionNo
            }));
            XpoSession.RegisterView(session => BeaconSubnets(session).Select(s => new UnassignedSubnetModel
            {
                SubnetID = s.Subnet.SubnetID,
                SubnetIP = s.Subnet.IPSubnet,
                SubnetBits = s.Subnet.IPSubnetBits,
                SiteName = s.SiteName,
                BeaconID = s.BeaconID,
                IsEnabled = s.Subnet.Enabled
            }));
            XpoSession.RegisterView(session => BeaconSubnets(session).Where(s => s.BeaconID == null).Select(s => new BeaconUnassignedSubnets
            {
                SubnetID = s.Subnet.SubnetID,
                SubnetIP = s.Subnet.IPSubnet,
                SubnetBits = s.Subnet.IPSubnetBits,
                SiteName = s.SiteName
            }));
            // Each beacon with each of its subnets; a beacon without subnets once, with none.
            XpoSession.RegisterView(session =>
            {
                ILookup<int, BeaconSubnet> subnets = BeaconSubnets(session).Where(s => s.BeaconID != null).ToLookup(s => s.BeaconID.Value);
                return session.Query<Beacon>().OrderBy(b => b.BeaconName).ToList().SelectMany(b => subnets[b.BeaconID].Any()
                    ? subnets[b.BeaconID].Select(s => new BeaconSubnetModel
                    {
                        BeaconID = b.BeaconID,
                        BeaconName = b.BeaconName,
                        Enabled = b.BeaconStatus && s.Subnet.Enabled,
                        SubnetID = s.Subnet.SubnetID,
                        SubnetIP = s.Subnet.IPSubnet,
                        SubnetBits = s.Subnet.IPSubnetBits
                    })
                    : new[] { new BeaconSubnetModel { BeaconID = b.BeaconID, BeaconName = b.BeaconName, Enabled = b.BeaconStatus } }).ToList();
            });
            XpoSession.RegisterView(session => session.Query<BeaconPropertyValue>().OrderBy(p => p.BeaconID).ThenBy(p => p.KeyName).ToList().Select(p => new BeaconPropertyValueModel
            {
                BeaconID = p.BeaconID,
                KeyName = p.KeyName,
                Value = p.Value
            }));
            XpoSession.RegisterView(session => session.Query<Beacon>().OrderBy(b => b.BeaconName).ToList().Select(b => new BeaconSearchModel
            {
                BeaconID = b.BeaconID,
                BeaconName = b.BeaconName
            }));
            // dbo.Grid_SubnetListModelbyBeacon(beaconID, changes): the beacon's subnets with the added ones and without the removed ones.
            XpoSession.RegisterTableFunction("dbo.Grid_SubnetListModelbyBeacon", (session, args) =>
            {
                int beaconID = Convert.ToInt32(args[0]);
                XElement changes = XElement.Parse(args[1].ToString());
                var added = new HashSet<int>(changes.Elements("added").Select(e => (int)e));
                var removed = new HashSet<int>(changes.Elements("removed").Select(e => (int)e));
                return BeaconSubnets(session)
                    .Where(s => (s.BeaconID == beaconID || added.Contains(s.Subnet.SubnetID)) && !removed.Contains(s.Subnet.SubnetID))
                    .Select(s => new BeaconSubnetList
                    {
                        SubnetId = s.Subnet.SubnetID,
                        SubnetIP = s.Subnet.IPSubnet,
                        SubnetBits = s.Subnet.IPSubnetBits,
                        SubnetAddress = s.Subnet.IPSubnet + "/" + s.Subnet.IPSubnetBits,
                        SiteName = s.SiteName,
                        BeaconId = s.BeaconID,
                        IsEnabled = s.Subnet.Enabled
                    }).ToList();
            });
            // dbo.DevicesByBeacon(beaconID): the discovered devices whose IP address lies in a subnet that the beacon serves.
            XpoSession.RegisterTableFunction("dbo.DevicesByBeacon", (session, args) =>
            {
                int? beaconID = args[0] == null ? (int?)null : Convert.ToInt32(args[0]);
                List<BeaconSubnet> subnets = BeaconSubnets(session).Where(s => s.BeaconID == beaconID).ToList();
                return session.Query<DiscoveredDevice>().OrderBy(d => d.DeviceName).ToList()
                    .Select(d => new { Device = d, Subnet = subnets.FirstOrDefault(s => ComplianceProcedures.InSubnet(d.IPAddress, s.Subnet.IPSubnet, s.Subnet.IPSubnetBits)) })
                    .Where(d => d.Subnet != null)
                    .Select(d => new DeviceListModel
                    {
                        DeviceID = d.Device.DiscoveredDeviceID,
                        DeviceName = d.Device.DeviceName,
                        Domain = d.Device.NTDomainName,
                        DNSName = d.Device.DNSFullName,
                        IPAddress = d.Device.IPAddress,
                        MACAddress = d.Device.PhysicalAddress,
                        Site = d.Subnet.SiteName,
                        IsAgentInstalled = d.Device.IsAgentInstalled,
                        IsVirtualizationHost = d.Device.IsVirtualizationHost
                    }).ToList();
            });
            // dbo.Tree_BeaconTreeModel(expanded, isTree): each beacon under the beacon it reports to. The stand-in keeps no
            // state of the tree's opened nodes, so the tree holds every beacon.
            XpoSession.RegisterTableFunction("dbo.Tree_BeaconTreeModel", (session, args) => BeaconTree(session).Select(b => new AllBeaconsTreeEditModel
            {
                TreeKey = b.Beacon.BeaconUID.ToString(),
                TreeParentKey = b.ParentKey,
                TreeName = b.Beacon.BeaconName,
                BeaconID = b.Beacon.BeaconID,
                CheckBeaconConnectionCount = session.Query<ComplianceConnection>().Count(c => c.BeaconID == b.Beacon.BeaconID && c.Enabled && c.LastImportEnded == null)
            }).ToList());
            // dbo.Tree_BeaconParentSelectionTreeModel(expanded, isTree, beaconUID): the beacons that the beacon of the UID can
            // report to: each beacon but that one and those under it.
            XpoSession.RegisterTableFunction("dbo.Tree_BeaconParentSelectionTreeModel", (session, args) =>
            {
                Guid beaconUID = (Guid)args[2];
                List<TreeBeacon> tree = BeaconTree(session);
                var excluded = new HashSet<string> { beaconUID.ToString() };
                foreach (TreeBeacon node in tree)
                {
                    if (node.ParentKey != null && excluded.Contains(node.ParentKey))
                    {
                        excluded.Add(node.Beacon.BeaconUID.ToString());
                    }
                }
                return tree.Where(b => beaconUID == Guid.Empty || !excluded.Contains(b.Beacon.BeaconUID.ToString())).Select(b => new BeaconParentSelectionTreeModel
                {
                    TreeKey = b.Beacon.BeaconUID.ToString(),
                    TreeParentKey = b.ParentKey,
                    TreeName = b.Beacon.BeaconName,
                    BeaconUID = b.Beacon.BeaconUID
                }).ToList();
            });

            RegisterBeaconPolicy();
        }

        private static void RegisterBeaconPolicy()
        {
            XpoSession.RegisterView(session => session.Query<BeaconTarget>().OrderBy(t => t.Name).ToList().Select(t => new TargetsListModel
            {
                TargetID = t.BeaconTargetID,
                TargetName = t.Name,
                TargetDesc = t.Description,
                Internal = t.Internal,
                RuleCount = session.Query<BeaconRuleBeaconTargetMapping>().Count(m => m.BeaconTargetID == t.BeaconTargetID)
            }).ToList());
            XpoSession.RegisterView(session => session.Query<BeaconTarget>().OrderBy(t => t.Name).ToList().Select(t => new TargetSearchModel
            {
                TargetID = t.BeaconTargetID,
                Name = t.Name,
                Description = t.Description,
                Internal = t.Internal
            }));
            XpoSession.RegisterView(session => session.Query<BeaconRuleAction>().OrderBy(a => a.Name).ToList().Select(a => new ActionsListModel
            {
                ActionID = a.BeaconRuleActionID,
                Name = a.Name,
                Description = a.Description,
                IsBuiltin = a.IsBuiltin,
                Internal = a.Internal
            }));
            XpoSession.RegisterView(session => session.Query<BeaconRuleAction>().OrderBy(a => a.Name).ToList().Select(a => new BeaconRuleActionI18N
            {
                BeaconRuleActionID = a.BeaconRuleActionID,
                Name = a.Name
            }));
            XpoSession.RegisterView(session => session.Query<BeaconRule>().OrderBy(r => r.RuleName).ToList().Select(r => new BeaconRuleI18N
            {
                BeaconRuleID = r.BeaconRuleID,
                RuleName = r.RuleName
            }));
            // The devices that a target can name: each discovered device with the site whose subnet holds its address.
            XpoSession.RegisterView(session =>
            {
                List<BeaconSubnet> subnets = BeaconSubnets(session).ToList();
                return session.Query<DiscoveredDevice>().OrderBy(d => d.DeviceName).ToList().Select(d => new TargetsSearchModel
                {
                    ID = d.DiscoveredDeviceID,
                    Name = d.DeviceName,
                    Address = d.IPAddress,
                    Site = subnets.Where(s => ComplianceProcedures.InSubnet(d.IPAddress, s.Subnet.IPSubnet, s.Subnet.IPSubnetBits)).Select(s => s.SiteName).FirstOrDefault() ?? string.Empty
                }).ToList();
            });
            // Each rule with its current run (its latest) and its last finished run, their devices and beacons counted from the runs' steps.
            XpoSession.RegisterView(session =>
            {
                ILookup<int, TaskExecutionStatus> runs = session.Query<TaskExecutionStatus>().ToList().ToLookup(r => r.BeaconRuleID);
                ILookup<int, TaskExecutionStatusStep> steps = session.Query<TaskExecutionStatusStep>().ToList().ToLookup(s => s.TaskExecutionStatusID);
                int beaconCount = session.Query<Beacon>().Count();
                return session.Query<BeaconRule>().OrderBy(r => r.RuleName).ToList().Select(r =>
                {
                    TaskExecutionStatus current = runs[r.BeaconRuleID].OrderByDescending(x => x.DateStarted).FirstOrDefault();
                    TaskExecutionStatus last = runs[r.BeaconRuleID].Where(x => x.DateCompleted != null).OrderByDescending(x => x.DateStarted).FirstOrDefault();
                    List<TaskExecutionStatusStep> currentSteps = current == null ? new List<TaskExecutionStatusStep>() : steps[current.TaskExecutionStatusID].ToList();
                    List<TaskExecutionStatusStep> lastSteps = last == null ? new List<TaskExecutionStatusStep>() : steps[last.TaskExecutionStatusID].ToList();
                    return new TasksAndRulesModel
                    {
                        BeaconRuleID = r.BeaconRuleID,
                        RuleName = r.RuleName,
                        Internal = r.Internal,
                        Include = r.Include,
                        BeaconRuleActionID = r.BeaconRuleActionID,
                        BeaconScheduleData = r.BeaconScheduleData,
                        TaskExecutionStatusID = current == null ? 0 : current.TaskExecutionStatusID,
                        TaskName = current == null ? null : current.TaskName,
                        FailedDevices = currentSteps.Sum(s => s.DevicesFailed),
                        UsedBeacons = currentSteps.Select(s => s.BeaconUID).Distinct().Count(),
                        TotalBeacons = beaconCount,
                        LastRunTaskExecutionStatusID = last == null ? 0 : last.TaskExecutionStatusID,
                        LastRunTaskName = last == null ? null : last.TaskName,
                        LastRunDateStarted = last == null ? (DateTime?)null : last.DateStarted,
                        LastRunInventoredDevices = lastSteps.Sum(s => s.DevicesSucceeded),
                        LastRunFailedDevices = lastSteps.Sum(s => s.DevicesFailed),
                        LastRunDiscoveredDevices = lastSteps.Sum(s => s.DevicesSucceeded + s.DevicesFailed)
                    };
                }).ToList();
            });
            // The devices that each step of each run succeeded and failed on, summed over the beacons.
            XpoSession.RegisterView(session => session.Query<TaskExecutionStatusStep>().ToList()
                .GroupBy(s => new { s.TaskExecutionStatusID, s.TaskStepID })
                .OrderBy(g => g.Key.TaskExecutionStatusID).ThenBy(g => g.Key.TaskStepID)
                .Select(g => new RuleExecutionResultsModel
                {
                    TaskExecutionStatusID = g.Key.TaskExecutionStatusID,
                    TaskStepID = g.Key.TaskStepID,
                    TaskStepName = ((InventoryType)g.Key.TaskStepID).ToString(),
                    Succeeded = g.Sum(s => s.DevicesSucceeded),
                    Failed = g.Sum(s => s.DevicesFailed)
                }).ToList());
            // dbo.Grid_RuleExecutionStatusDetails(taskExecutionStatusID): each step of the run on each beacon.
            XpoSession.RegisterTableFunction("dbo.Grid_RuleExecutionStatusDetails", (session, args) =>
            {
                int runID = Convert.ToInt32(args[0]);
                Dictionary<Guid, string> beacons = session.Query<Beacon>().ToList().GroupBy(b => b.BeaconUID).ToDictionary(g => g.Key, g => g.First().BeaconName);
                return session.Query<TaskExecutionStatusStep>().Where(s => s.TaskExecutionStatusID == runID).OrderBy(s => s.TaskStepID).ThenBy(s => s.DateStarted).ToList()
                    .Select(s => new RuleExecutionStatusDetailsModel
                    {
                        TaskExecutionStatusID = s.TaskExecutionStatusID,
                        BeaconName = beacons.ContainsKey(s.BeaconUID) ? beacons[s.BeaconUID] : null,
                        TaskStepName = ((InventoryType)s.TaskStepID).ToString(),
                        Status = s.Status,
                        DateStarted = s.DateStarted,
                        DateEnded = s.DateEnded
                    }).ToList();
            });
            // dbo.Grid_AgentUpgradeTargetsListByRuleID(ruleID, changes): the targets of the agent upgrade rule, with the changes.
            XpoSession.RegisterTableFunction("dbo.Grid_AgentUpgradeTargetsListByRuleID", (session, args) =>
            {
                int? ruleID = args[0] == null ? (int?)null : Convert.ToInt32(args[0]);
                var changes = (ListChanges<int>)args[1];
                var targetIDs = new HashSet<int>(session.Query<BeaconRuleBeaconTargetMapping>().Where(m => m.BeaconRuleID == ruleID).Select(m => m.BeaconTargetID));
                return session.Query<BeaconTarget>().OrderBy(t => t.Name).ToList()
                    .Where(t => (targetIDs.Contains(t.BeaconTargetID) || changes.Added.Contains(t.BeaconTargetID)) && !changes.Removed.Contains(t.BeaconTargetID))
                    .Select(t => new AgentUpgradeTargetsListModel { TargetId = t.BeaconTargetID, TargetName = t.Name, TargetDesc = t.Description, Internal = t.Internal }).ToList();
            });
            // dbo.Grid_BeaconGroupBeaconsListByBeaconGroupID(groupID, changes): the beacons of the group, with the changes.
            XpoSession.RegisterTableFunction("dbo.Grid_BeaconGroupBeaconsListByBeaconGroupID", (session, args) =>
            {
                int? groupID = args[0] == null ? (int?)null : Convert.ToInt32(args[0]);
                var changes = (ListChanges<int>)args[1];
                var beaconIDs = new HashSet<int>(session.Query<BeaconGroupBeaconMapping>().Where(m => m.BeaconGroupID == groupID).Select(m => m.BeaconID));
                return session.Query<Beacon>().OrderBy(b => b.BeaconName).ToList()
                    .Where(b => (beaconIDs.Contains(b.BeaconID) || changes.Added.Contains(b.BeaconID)) && !changes.Removed.Contains(b.BeaconID))
                    .Select(b => new BeaconGroupBeaconsListModel { BeaconID = b.BeaconID, BeaconName = b.BeaconName }).ToList();
            });
            // dbo.Grid_BeaconGroupTargetsListByBeaconGroupID(groupID, changes): the targets that the group serves, with the changes.
            XpoSession.RegisterTableFunction("dbo.Grid_BeaconGroupTargetsListByBeaconGroupID", (session, args) =>
            {
                int? groupID = args[0] == null ? (int?)null : Convert.ToInt32(args[0]);
                var changes = (ListChanges<int>)args[1];
                var targetIDs = new HashSet<int>(session.Query<BeaconGroupBeaconTargetMapping>().Where(m => m.BeaconGroupID == groupID).Select(m => m.BeaconTargetID));
                return session.Query<BeaconTarget>().OrderBy(t => t.Name).ToList()
                    .Where(t => (targetIDs.Contains(t.BeaconTargetID) || changes.Added.Contains(t.BeaconTargetID)) && !changes.Removed.Contains(t.BeaconTargetID))
                    .Select(t => new BeaconGroupTargetsListModel { TargetID = t.BeaconTargetID, TargetName = t.Name }).ToList();
            });
            // dbo.Grid_MasterConfigurationFileVersionListModel: the revisions of the inventory settings.
            XpoSession.RegisterTableFunction("dbo.Grid_MasterConfigurationFileVersionListModel", (session, args) =>
                session.Query<MasterConfigurationFile>().OrderBy(f => f.Revision).ToList()
                    .Select(f => new MasterConfigurationFileVersionListModel { Revision = f.Revision, DateCreated = f.DateCreated }).ToList());
        }

        /// <summary>
        /// Each subnet with its site's name and the beacon that serves it, if any.
        /// </summary>
        private static IEnumerable<BeaconSubnet> BeaconSubnets(XpoSession session)
        {
            Dictionary<int, int> beacons = session.Query<BeaconSiteSubnetMapping>().ToList().GroupBy(m => m.SubnetID).ToDictionary(g => g.Key, g => g.First().BeaconID);
            Dictionary<int, string> sites = session.Query<Site>().ToList().ToDictionary(s => s.SiteID, s => s.Name);
            return session.Query<SiteSubnet>().OrderBy(s => s.SubnetID).ToList().Select(s => new BeaconSubnet
            {
                Subnet = s,
                SiteName = sites.ContainsKey(s.SiteID) ? sites[s.SiteID] : null,
                BeaconID = beacons.ContainsKey(s.SubnetID) ? (int?)beacons[s.SubnetID] : null
            }).ToList();
        }

        /// <summary>
        /// The beacons in tree order: each after the beacon it reports to.
        /// </summary>
        private static List<TreeBeacon> BeaconTree(XpoSession session)
        {
            List<Beacon> beacons = session.Query<Beacon>().OrderBy(b => b.BeaconName).ToList();
            var uids = new HashSet<Guid>(beacons.Select(b => b.BeaconUID));
            var tree = new List<TreeBeacon>();
            Action<Guid?, string> add = null;
            add = (parent, parentKey) =>
            {
                foreach (Beacon beacon in beacons.Where(b => parent == null ? (b.PrimaryParentUIDNullable == null || !uids.Contains(b.PrimaryParentUIDNullable.Value)) : b.PrimaryParentUIDNullable == parent))
                {
                    tree.Add(new TreeBeacon { Beacon = beacon, ParentKey = parentKey });
                    add(beacon.BeaconUID, beacon.BeaconUID.ToString());
                }
            };
            add(null, null);
            return tree;
        }

        /// <summary>
        /// A subnet with its site's name and its beacon.
        /// </summary>
        private sealed class BeaconSubnet
        {
            public SiteSubnet Subnet { get; set; }

            public string SiteName { get; set; }

            public int? BeaconID { get; set; }
        }

        /// <summary>
        /// A beacon in the tree of beacons, with the key of the beacon it reports to.
        /// </summary>
        private sealed class TreeBeacon
        {
            public Beacon Beacon { get; set; }

            public string ParentKey { get; set; }
        }
    }
}
