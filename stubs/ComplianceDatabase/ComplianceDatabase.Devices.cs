// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of discovered devices and
// of clusters, and the procedure of the inventory manager's database that deletes its computers (its
// session works on the same store, see InventoryDatabaseFactory.cs). Each computes its answer from the
// stored rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.Inventory;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Cluster;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const int c_HostComputerTypeID = 2;

        private static void RegisterDevices()
        {
            XpoSession.RegisterView(session => DeviceRows(session));
            XpoSession.RegisterView(session => session.Query<DiscoveredDeviceExternalDetail>().Select(d => new DiscoveredDeviceExternalDetailModel
            {
                DeviceID = d.DeviceID,
                FeedID = d.FeedID,
                ExternalID = d.ExternalID
            }));
            XpoSession.RegisterView(session => DiscoveredBy(session, null));
            XpoSession.RegisterTableFunction("dbo.DeviceDiscoveredByDetails", (session, args) => DiscoveredBy(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.DiscoveredDeviceGetLastTaskTypeStatusByDeviceID", (session, args) => LastTaskStatuses(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.BeaconRuleGetManyByDeviceIDAndBeaconTargetIDs", (session, args) =>
            {
                var targetIDs = new HashSet<int>(IDsOf((string)args[1], ' '));
                return Tables<BeaconRule>().Where(r => targetIDs.Contains(r.BeaconTargetID)).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Tree_DeviceTreeModel", (session, args) => DeviceTree(session, Convert.ToInt32(args[0]),
                args.Length > 1 ? XmlText(args[1]) : null, args.Length > 2 ? XmlText(args[2]) : null, args.Length > 3 ? (bool)args[3] : true));

            RegisterInventoryEvidence();

            XpoSession.RegisterTableFunction("dbo.List_ClusterHosts", (session, args) =>
                HostRows(session, ClusterHostIDs(session, Convert.ToInt32(args[0]), (ListChanges<int>)args[1])));
            XpoSession.RegisterTableFunction("dbo.Grid_UnassignedHosts", (session, args) =>
            {
                var clustered = new HashSet<int>(session.Query<ClusterComputer>().Select(l => l.ComplianceComputerID));
                return HostRows(session, session.Query<ComplianceComputer>().Where(c => c.ComplianceComputerTypeID == c_HostComputerTypeID)
                    .Select(c => c.ComplianceComputerID).ToList().Where(id => !clustered.Contains(id)));
            });
            XpoSession.RegisterTableFunction("dbo.List_ClusterVMs", (session, args) =>
            {
                HashSet<int> hostIDs = ClusterHostIDs(session, Convert.ToInt32(args[0]), (ListChanges<int>)args[1]);
                return session.Query<VirtualMachineInfo>().ToList()
                    .Where(v => v.HostComplianceComputerIDNullable.HasValue && hostIDs.Contains(v.HostComplianceComputerIDNullable.Value))
                    .Select(v => new VMsListModel
                    {
                        Id = v.ComplianceComputerID,
                        Name = ComputerName(session, v.ComplianceComputerID) ?? v.ComputerName,
                        HostId = v.HostComplianceComputerIDNullable.Value,
                        HostName = ComputerName(session, v.HostComplianceComputerIDNullable.Value)
                    })
                    .OrderBy(v => v.Name)
                    .ToList();
            });
            XpoSession.RegisterTableFunction("dbo.List_ClusterAffinity", (session, args) =>
                ClusterAffinity(session, XmlText(args[0]), XmlText(args[1]), Convert.ToInt32(args[2]), (bool)args[3]));
            XpoSession.RegisterTableFunction("dbo.Tree_VirtualComputers", (session, args) =>
                VirtualComputers(session, XmlText(args[0]), (bool)args[1], (bool)args[2], (bool)args[3], (bool)args[4]));
        }

        /// <summary>
        /// The views of the inventory manager's database over the inventory that its computers report, and its
        /// procedure that deletes computers with their inventory.
        /// </summary>
        private static void RegisterInventoryEvidence()
        {
            XpoSession.RegisterView(session => session.Query<InventoryComputer>().Select(c => new DeviceEvidenceReportedOnModel
            {
                ComputerID = c.ComputerID,
                HardwareReportDate = c.HardwareReportDate,
                SoftwareReportDate = c.SoftwareReportDate
            }));
            XpoSession.RegisterView(session => session.Query<InventoryHardwareObject>().Select(h => new DeviceEvidenceHardwareListModel
            {
                ComputerId = h.ComputerID,
                HardwareObjectID = h.HardwareObjectID,
                ClassName = h.ClassName,
                Name = h.Name
            }));
            XpoSession.RegisterView(session => session.Query<InventoryHardwareProperty>().Select(p => new DeviceEvidenceHardwareClassDetails
            {
                HardwareObjectID = p.HardwareObjectID,
                PropertyName = p.PropertyName,
                PropertyValue = p.PropertyValue
            }));
            XpoSession.RegisterView(session => session.Query<InventoryInstalledSoftware>().Select(i => new DeviceEvidenceSoftwareListModel
            {
                ComputerId = i.ComputerID,
                Publisher = i.Publisher,
                Name = i.Name,
                Version = i.Version
            }));
            XpoSession.RegisterView(session => session.Query<InventoryFileEvidence>().Select(f => new DeviceEvidenceFileListModel
            {
                ComputerId = f.ComputerID,
                FileName = f.FileName,
                Path = f.Path,
                Version = f.Version
            }));
            XpoSession.RegisterView(session => session.Query<InventoryOracleInstance>().Select(o => new DeviceEvidenceOracleListModel
            {
                ComputerId = o.ComputerID,
                InstanceName = o.InstanceName,
                Version = o.Version,
                Edition = o.Edition
            }));
            XpoSession.RegisterProcedure("dbo.DeleteComputerByIds", (session, args) =>
            {
                var ids = new HashSet<int>(IDsOf((string)args[0], ',', ' '));
                var hardwareObjects = new HashSet<int>(session.Query<InventoryHardwareObject>().Where(h => ids.Contains(h.ComputerID)).Select(h => h.HardwareObjectID));
                var rows = session.Query<InventoryComputer>().Where(c => ids.Contains(c.ComputerID)).Cast<object>()
                    .Concat(session.Query<InventoryHardwareObject>().Where(h => ids.Contains(h.ComputerID)))
                    .Concat(session.Query<InventoryHardwareProperty>().Where(p => hardwareObjects.Contains(p.HardwareObjectID)))
                    .Concat(session.Query<InventoryInstalledSoftware>().Where(i => ids.Contains(i.ComputerID)))
                    .Concat(session.Query<InventoryFileEvidence>().Where(f => ids.Contains(f.ComputerID)))
                    .Concat(session.Query<InventoryOracleInstance>().Where(o => ids.Contains(o.ComputerID)))
                    .ToList();
                rows.ForEach(session.Delete);
                return null;
            });
        }

        private static IEnumerable<DeviceListModel> DeviceRows(XpoSession session)
        {
            Dictionary<int, string> sites = session.Query<Site>().ToDictionary(s => s.SiteID, s => s.Name);
            var oracleDevices = new HashSet<int>(session.Query<KnownOracleListener>().Select(l => l.DeviceID)
                .Concat(session.Query<KnownOracleService>().Select(s => s.DeviceID)));
            return session.Query<DiscoveredDevice>().ToList().Select(d => new DeviceListModel
            {
                DeviceID = d.DiscoveredDeviceID,
                DeviceName = d.DeviceName,
                Domain = d.NTDomainName,
                DNSName = d.DNSFullName,
                IPAddress = d.IPAddress,
                MACAddress = d.PhysicalAddress,
                Site = d.SiteIDNullable.HasValue && sites.ContainsKey(d.SiteIDNullable.Value) ? sites[d.SiteIDNullable.Value] : null,
                IsAgentInstalled = d.IsAgentInstalled,
                IsVirtualizationHost = d.IsVirtualizationHost,
                VirtualizationProductID = d.VirtualizationProductNameID,
                VirtualizationPort = d.VirtualizationPort,
                IsVDIBroker = d.IsVDIBroker,
                BrokerProduct = d.BrokerProduct,
                IsVDI = d.IsVDI,
                IsSQLServer = d.IsSQLServer,
                IsOracle = oracleDevices.Contains(d.DiscoveredDeviceID)
            }).ToList();
        }

        /// <summary>
        /// What discovered the devices (all, or the one): for each task type, the beacon and rule of the first
        /// successful task on the device, and when it ran. The rules are read from their table, not from what the
        /// device strategy narrows the session's rules to.
        /// </summary>
        private static IEnumerable<DeviceDiscoveredByDetails> DiscoveredBy(XpoSession session, int? deviceID)
        {
            Dictionary<Guid, string> beacons = session.Query<Beacon>().ToList().GroupBy(b => b.BeaconUID).ToDictionary(g => g.Key, g => g.First().BeaconName);
            Dictionary<int, string> rules = Tables<BeaconRule>().ToDictionary(r => r.BeaconRuleID, r => r.RuleName);
            return session.Query<DiscoveredDeviceTaskStatus>().ToList()
                .Where(t => t.Success && (deviceID == null || t.DeviceID == deviceID))
                .GroupBy(t => new { t.DeviceID, t.TaskTypeID })
                .Select(g => g.OrderBy(t => t.StartDateTime).First())
                .Select(t => new DeviceDiscoveredByDetails
                {
                    DeviceID = t.DeviceID,
                    TaskTypeID = t.TaskTypeID,
                    BeaconName = t.BeaconUIDNullable.HasValue && beacons.ContainsKey(t.BeaconUIDNullable.Value) ? beacons[t.BeaconUIDNullable.Value] : null,
                    RuleName = t.BeaconRuleIDNullable.HasValue && rules.ContainsKey(t.BeaconRuleIDNullable.Value) ? rules[t.BeaconRuleIDNullable.Value] : null,
                    DiscoveredDate = t.StartDateTime
                })
                .OrderBy(d => d.DeviceID).ThenBy(d => d.TaskTypeID)
                .ToList();
        }

        /// <summary>
        /// The latest successful and the latest failed task status of each task type on the device.
        /// </summary>
        private static IEnumerable<DiscoveredDeviceTaskStatus> LastTaskStatuses(XpoSession session, int deviceID)
        {
            return Tables<DiscoveredDeviceTaskStatus>()
                .Where(t => t.DeviceID == deviceID)
                .GroupBy(t => new { t.TaskTypeID, t.Success })
                .Select(g => g.OrderByDescending(t => t.StartDateTime).ThenByDescending(t => t.DiscoveredDeviceTaskStatusID).First())
                .ToList();
        }

        /// <summary>
        /// The Oracle listeners of the device with the services under them (services on no listener at the top),
        /// with the unsaved changes applied; in a tree that is not expanded in full, the children of the expanded nodes only.
        /// </summary>
        private static IEnumerable<DeviceTreeModel> DeviceTree(XpoSession session, int deviceID, string expandedIdsXml, string changesXml, bool expandAll)
        {
            List<KnownOracleListener> listeners = session.Query<KnownOracleListener>().Where(l => l.DeviceID == deviceID).ToList();
            var nodes = listeners.Select(l => new DeviceTreeModel
            {
                ID = "L" + l.KnownOracleListenerID,
                NodeIndex = l.KnownOracleListenerID,
                NodeTypeName = "Listener",
                IsListener = true,
                TreeName = l.Name,
                Version = l.Version,
                ListenerPort = l.Port,
                ManuallyAdded = l.ManuallyAdded
            }).ToList();
            nodes.AddRange(session.Query<KnownOracleService>().Where(s => s.DeviceID == deviceID).ToList().Select(s => new DeviceTreeModel
            {
                ID = "S" + s.KnownOracleServiceID,
                NodeIndex = s.KnownOracleServiceID,
                NodeTypeName = "Service",
                TreeName = s.Name,
                ListenerPort = listeners.Where(l => l.KnownOracleListenerID == s.KnownOracleListenerIDNullable).Select(l => (int?)l.Port).FirstOrDefault(),
                ManuallyAdded = s.ManuallyAdded
            }));
            if (!String.IsNullOrEmpty(changesXml))
            {
                foreach (XElement change in XElement.Parse(changesXml).Elements())
                {
                    DeviceTreeModel row = TreeNode(change);
                    nodes.RemoveAll(n => n.IsListener == row.IsListener && n.NodeTypeName == row.NodeTypeName && n.NodeIndex == row.NodeIndex && change.Name.LocalName != "added");
                    if (change.Name.LocalName != "removed")
                    {
                        row.ID = row.ID ?? (row.IsListener ? "L" : "S") + row.NodeIndex;
                        nodes.Add(row);
                    }
                }
            }
            foreach (DeviceTreeModel node in nodes)
            {
                node.ParentID = node.IsListener ? null : nodes.Where(l => l.IsListener && l.ListenerPort == node.ListenerPort && node.ListenerPort != null).Select(l => l.ID).FirstOrDefault();
            }
            foreach (DeviceTreeModel node in nodes)
            {
                node.HasChildren = nodes.Any(n => n.ParentID == node.ID);
            }
            HashSet<string> expanded = XmlIds(expandedIdsXml);
            return nodes.Where(n => expandAll || n.ParentID == null || expanded.Contains(n.ParentID)).OrderBy(n => n.ParentID ?? n.ID).ThenBy(n => n.TreeName).ToList();
        }

        private static DeviceTreeModel TreeNode(XElement change)
        {
            Func<string, string> value = name => (string)change.Attribute(name);
            return new DeviceTreeModel
            {
                ID = value("ID"),
                NodeIndex = value("NodeIndex") == null ? 0 : Int32.Parse(value("NodeIndex"), CultureInfo.InvariantCulture),
                NodeTypeName = value("NodeTypeName"),
                IsListener = value("IsListener") != null && Boolean.Parse(value("IsListener")),
                TreeName = value("TreeName"),
                Version = value("Version"),
                ListenerPort = value("ListenerPort") == null ? (int?)null : Int32.Parse(value("ListenerPort"), CultureInfo.InvariantCulture),
                ManuallyAdded = value("ManuallyAdded") != null && Boolean.Parse(value("ManuallyAdded"))
            };
        }

        /// <summary>
        /// The computer IDs of the cluster's hosts, with the unsaved additions and without the unsaved removals.
        /// </summary>
        private static HashSet<int> ClusterHostIDs(XpoSession session, int clusterID, ListChanges<int> changes)
        {
            return WithChanges(session.Query<ClusterComputer>().Where(l => l.ClusterID == clusterID).Select(l => l.ComplianceComputerID).ToList(), changes);
        }

        private static IEnumerable<HostListModel> HostRows(XpoSession session, IEnumerable<int> hostIDs)
        {
            var ids = new HashSet<int>(hostIDs);
            List<VirtualMachineInfo> vms = session.Query<VirtualMachineInfo>().ToList();
            return session.Query<ComplianceComputer>().ToList().Where(c => ids.Contains(c.ComplianceComputerID)).Select(c => new HostListModel
            {
                Id = c.ComplianceComputerID,
                Name = c.ComputerName,
                Domain = c.DomainName,
                InventorySource = c.InventorySource,
                NumberOfVMs = vms.Count(v => v.HostComplianceComputerIDNullable == c.ComplianceComputerID)
            }).OrderBy(h => h.Name).ToList();
        }

        /// <summary>
        /// The cluster's hosts (with the unsaved host changes) and the virtual machines on them with their processor
        /// affinity; in a tree, the virtual machines of the expanded hosts only.
        /// </summary>
        private static IEnumerable<AffinityRulesModel> ClusterAffinity(XpoSession session, string hostChangesXml, string expandedIdsXml, int clusterID, bool isTree)
        {
            var changes = new ListChanges<int>();
            if (!String.IsNullOrEmpty(hostChangesXml))
            {
                foreach (XElement change in XElement.Parse(hostChangesXml).Elements())
                {
                    (change.Name.LocalName == "removed" ? changes.Removed : changes.Added).Add(Int32.Parse(change.Value, CultureInfo.InvariantCulture));
                }
            }
            HashSet<string> expanded = XmlIds(expandedIdsXml);
            List<VirtualMachineInfo> vms = session.Query<VirtualMachineInfo>().ToList();
            var rows = new List<AffinityRulesModel>();
            foreach (HostListModel host in HostRows(session, ClusterHostIDs(session, clusterID, changes)))
            {
                string hostID = "HO" + host.Id;
                List<VirtualMachineInfo> hosted = vms.Where(v => v.HostComplianceComputerIDNullable == host.Id).ToList();
                rows.Add(new AffinityRulesModel { ID = hostID, ComputerID = host.Id, Name = host.Name, IsHost = true, HasChildren = hosted.Any() });
                if (!isTree || expanded.Contains(hostID))
                {
                    rows.AddRange(hosted.Select(v => new AffinityRulesModel
                    {
                        ID = hostID + "_VM" + v.ComplianceComputerID,
                        ParentID = hostID,
                        ComputerID = v.ComplianceComputerID,
                        Name = ComputerName(session, v.ComplianceComputerID) ?? v.ComputerName,
                        AffinityEnabled = v.AffinityEnabled,
                        CPUAffinity = v.CPUAffinity,
                        CoreAffinity = v.CoreAffinity
                    }).OrderBy(v => v.Name));
                }
            }
            return rows;
        }

        /// <summary>
        /// The clusters (and the row of the hosts in no cluster) with their hosts, the hosts' virtual machine pools
        /// and virtual machines, as the options include them; in a tree, the children of the expanded rows only.
        /// </summary>
        private static IEnumerable<VirtualComputersTreeModel> VirtualComputers(XpoSession session, string expandedIdsXml, bool isTree, bool includeClusters, bool includeVMPools, bool includeVMs)
        {
            List<ComplianceComputer> computers = session.Query<ComplianceComputer>().ToList();
            List<VirtualMachineInfo> vms = session.Query<VirtualMachineInfo>().ToList();
            List<ClusterComputer> links = session.Query<ClusterComputer>().ToList();
            var hostIDs = new HashSet<int>(computers.Where(c => c.ComplianceComputerTypeID == c_HostComputerTypeID).Select(c => c.ComplianceComputerID)
                .Concat(vms.Where(v => v.HostComplianceComputerIDNullable.HasValue).Select(v => v.HostComplianceComputerIDNullable.Value))
                .Concat(links.Select(l => l.ComplianceComputerID)));
            Func<int, string> name = id => computers.Where(c => c.ComplianceComputerID == id).Select(c => c.ComputerName).FirstOrDefault();
            var rows = new List<VirtualComputersTreeModel>();
            Action<string, string, int, string, int> add = (parentID, prefix, objectID, rowName, level) => rows.Add(new VirtualComputersTreeModel
            {
                ID = (parentID == null ? String.Empty : parentID + "_") + (prefix == "UNA" ? prefix : prefix + objectID),
                ParentID = parentID,
                RowType = prefix,
                ObjectID = objectID,
                Name = rowName,
                TreeLevel = level
            });
            Action<string, int, int> addHost = (parentID, hostID, level) =>
            {
                add(parentID, "HO", hostID, name(hostID), level);
                string hostRowID = rows.Last().ID;
                List<VirtualMachineInfo> hosted = vms.Where(v => v.HostComplianceComputerIDNullable == hostID).OrderBy(v => name(v.ComplianceComputerID)).ToList();
                foreach (var pool in hosted.Where(v => includeVMPools && !String.IsNullOrEmpty(v.PoolName)).GroupBy(v => v.PoolName))
                {
                    add(hostRowID, "PO", pool.Min(v => v.ComplianceComputerID), pool.Key, level + 1);
                    string poolRowID = rows.Last().ID;
                    foreach (VirtualMachineInfo vm in pool.Where(v => includeVMs))
                    {
                        add(poolRowID, "VM", vm.ComplianceComputerID, name(vm.ComplianceComputerID) ?? vm.ComputerName, level + 2);
                    }
                }
                foreach (VirtualMachineInfo vm in hosted.Where(v => includeVMs && (!includeVMPools || String.IsNullOrEmpty(v.PoolName))))
                {
                    add(hostRowID, "VM", vm.ComplianceComputerID, name(vm.ComplianceComputerID) ?? vm.ComputerName, level + 1);
                }
            };
            if (includeClusters)
            {
                foreach (Cluster cluster in session.Query<Cluster>().ToList().OrderBy(c => c.Name))
                {
                    add(null, "CL", cluster.ClusterID, cluster.Name, 1);
                    string clusterRowID = rows.Last().ID;
                    foreach (int hostID in links.Where(l => l.ClusterID == cluster.ClusterID).Select(l => l.ComplianceComputerID).Distinct().OrderBy(name))
                    {
                        addHost(clusterRowID, hostID, 2);
                    }
                }
                add(null, "UNA", 0, null, 1);
                var clustered = new HashSet<int>(links.Select(l => l.ComplianceComputerID));
                foreach (int hostID in hostIDs.Where(id => !clustered.Contains(id)).OrderBy(name))
                {
                    addHost("UNA", hostID, 2);
                }
            }
            else
            {
                foreach (int hostID in hostIDs.OrderBy(name))
                {
                    addHost(null, hostID, 1);
                }
            }
            foreach (VirtualComputersTreeModel row in rows)
            {
                row.HasChildren = rows.Any(r => r.ParentID == row.ID);
            }
            HashSet<string> expanded = XmlIds(expandedIdsXml);
            return rows.Where(r => !isTree || r.ParentID == null || expanded.Contains(r.ParentID)).ToList();
        }

        private static string XmlText(object value)
        {
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// The values of an <c>ids</c> document of <c>id</c> elements.
        /// </summary>
        private static HashSet<string> XmlIds(string idsXml)
        {
            return new HashSet<string>(String.IsNullOrEmpty(idsXml) ? Enumerable.Empty<string>() : XElement.Parse(idsXml).Elements().Select(e => e.Value));
        }
    }
}
