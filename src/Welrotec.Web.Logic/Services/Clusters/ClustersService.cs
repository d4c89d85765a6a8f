using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.Cluster;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Services.Clusters
{
    public class ClustersService : LogicServiceBase<IClustersService>, IClustersService
    {
        private static readonly ILogger log = LogManager.GetLogger<ClustersService>();

        private ClusterPersistenceStrategy m_Persistence;
        private ComputerEditPersistenceStrategy m_computerEditPersistence;

        public ClustersService(IComplianceDatabaseLayer databaseLayer, ClusterPersistenceStrategy persistence, ComputerEditPersistenceStrategy computerEditPersistence) : base(databaseLayer)
        {
            m_Persistence = persistence;
            m_computerEditPersistence = computerEditPersistence;
        }

        /// <summary>
        /// Retrieves a list of clusters, VM pools, hosts and VMs for the virtual computers grid.
        /// </summary>
        /// <param name="includeClusters">Whether to include clusters in the result (false = exclude them).</param>
        /// <param name="includeVMPools">Whether to include VM pools in the result (false = exclude them).</param>
        /// <param name="includeVMs">Whether to include VMs in the result (false = exclude them).</param>
        /// <returns>List of Cluster, VM pools, hosts and VMs, according to the list options.</returns>
        public IEnumerable<VirtualComputersTreeModel> GetAllVirtualComputers(bool includeClusters = true, bool includeVMPools = true, bool includeVMs = true)
        {
            return new GridQueryable<VirtualComputersTreeModel>(Session.Query<VirtualComputersTreeModel>(), (wrapper, queryable) =>
            {
                // A null ExpandedIds is sent as an empty XML list so the table function always
                // gets a value.
                string expandedIdsXml = (wrapper.ExpandedIds ?? new List<string>()).Cast<string>().ToXml();
                // The arguments fill {0} to {4} in order and must match the parameter order of
                // dbo.Tree_VirtualComputers.
                Session.OverrideTableName<VirtualComputersTreeModel>("dbo.Tree_VirtualComputers({0}, {1}, {2}, {3}, {4})",
                    new XpoXmlValue(expandedIdsXml),
                    wrapper.IsTree,
                    includeClusters,                    
                    includeVMPools,                    
                    includeVMs);
                return queryable;
            }
                );
        }

        public void SaveCluster(ClusterEditModel clusterModel)
        {
            this.m_Persistence.Save(clusterModel);
        }

        public ClusterEditModel GetClusterByID(int id)
        {
            return this.m_Persistence.Load(id);
        }

        /// <summary>
        /// Deletes the database rows of the specified row IDs.
        /// </summary>
        /// <param name="ids">List of virtual computer IDs of the rows to delete.</param>
        public void DeleteClusterRelatedRows(string[] ids)
        {
            //Loop all row IDs
            foreach (string virtualComputerID in ids)
            {
                ClusterPath id = new ClusterPath(virtualComputerID);
                ClusterPathID lastID = id.Last();
                
                // Only the last ID in the path decides what is deleted; parent IDs are ignored. A
                // throw stops the loop, after rows earlier in the array have already been passed
                // to Delete.
                switch (lastID.IDPrefix)
                {
                    // Unassigned rows have no backing object, so they are skipped rather than
                    // rejected.
                    case ClusterPath.ROWPREFIX_UNASSIGNED:
                        continue;
                    case ClusterPath.ROWPREFIX_CLUSTER:
                        this.m_Persistence.Delete(lastID.ObjectID);
                        break;
                    case ClusterPath.ROWPREFIX_HOST:
                    case ClusterPath.ROWPREFIX_VM:
                        this.m_computerEditPersistence.Delete(lastID.ObjectID);
                        break;
                    // VM pool rows and any unknown prefix end up here.
                    default:
                        throw new ArgumentException(string.Format("Could not delete row with ID {0}, because delete of that row type is not supported.", virtualComputerID));
                }
            }
        }

        /// <summary>
        /// Removes the specified row IDs from their cluster.
        /// </summary>
        /// <param name="ids">List of virtual computer IDs of the rows to remove from their cluster.</param>
        public void RemoveFromCluster(string[] ids)
        {
            //Loop all row IDs
            foreach (string virtualComputerID in ids)
            {
                ClusterPath id = new ClusterPath(virtualComputerID);
                ClusterPathID lastID = id.Last();
                // The first ID of the path is passed as the cluster ID, e.g. "CL5_HO12" removes
                // computer 12 from cluster 5.
                ClusterPathID firstID = id.First();
                
                switch (lastID.IDPrefix)
                {
                    case ClusterPath.ROWPREFIX_HOST:
                        this.RemoveHostFromCluster(firstID.ObjectID, lastID.ObjectID);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Could not remove row with ID {0} from a cluster, because only hosts can be removed from clusters.", virtualComputerID));
                }
            }
        }

        protected void RemoveHostFromCluster(int clusterID, int computerID)
        {
            DatabaseLayer.ClusterComputer.RemoveByComplianceComputerIDClusterID(computerID, clusterID);

        }

        public IEnumerable<VMsListModel> GetVMsForCluster(int clusterId, ListChanges<int> hostChanges)
        {
            // The table function is set on the shared session just before Query, so it applies to
            // this query.
            Session.SetChangesTableFunction<VMsListModel, int>("dbo.List_ClusterVMs({0}, @Changes)", hostChanges, clusterId);
            return Session.Query<VMsListModel>();
        }

        public IEnumerable<HostListModel> HostsSearch(string searchText)
        {
            Session.OverrideTableName<HostListModel>("dbo.Grid_UnassignedHosts");
            var query = Session.Query<HostListModel>();
            // The search text is matched against the Name column of the unassigned hosts.
            return new SearchQueryable<HostListModel>(query, searchText, "Name");
        }


        public IEnumerable<HostListModel> GetHostsForCluster(int clusterId, ListChanges<int> hostChanges)
        {
            Session.SetChangesTableFunction<HostListModel, int>("dbo.List_ClusterHosts({0}, @Changes)", hostChanges, clusterId);
            return Session.Query<HostListModel>();
        }


        public IEnumerable<AffinityRulesModel> SearchForAffinity(int clusterId, ListChanges<int> hostChanges, string searchText)
        {
            return new GridQueryable<AffinityRulesModel>(Session.Query<AffinityRulesModel>(), searchText, (wrapper, queryable) =>
            {
                string expandedIdsXml = (wrapper.ExpandedIds ?? new List<string>()).Cast<string>().ToXml();
                // A null hostChanges is replaced with an empty change list before conversion to
                // XML.
                string hostChangesXml = ((hostChanges ?? new ListChanges<int>()) as ListChanges<int, int>).ToXml();

                // The placeholders are filled in order: host changes, expanded IDs, cluster ID,
                // tree flag.
                Session.OverrideTableName<AffinityRulesModel>(
                    "dbo.List_ClusterAffinity({0}, {1}, {2}, {3})",
                    new XpoXmlValue(hostChangesXml),
                    new XpoXmlValue(expandedIdsXml),
                    clusterId, wrapper.IsTree);
                return queryable;
            }
                );
        }

        public ClusterEditModel GetEmptyClusterForEdit()
        {
            return m_Persistence.LoadEmpty(null);
        }


        public bool IsClusterNameExist(string clusterName, int clusterID)
        {
            // The comparison ignores case, and the cluster being edited is excluded so that
            // keeping its own name does not count as a clash.
            int check = Session.Query<Cluster>()
                               .Where(x => (x.Name.ToUpper() == clusterName.ToUpper())
                               && (x.ClusterID != clusterID)).Count();

            if (check == 0)
            {
                return false;
            }

            return true;
        }

        #region Helper classes

        /// <summary>
        /// Container for IDs in a cluster path.
        /// </summary>
        private class ClusterPathID
        {
            public ClusterPathID(string idString)
            {
                //Special handling for unassigned row
                if (idString.Equals(ClusterPath.ROWPREFIX_UNASSIGNED, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.ObjectID = 0;
                    this.IDPrefix = ClusterPath.ROWPREFIX_UNASSIGNED;
                    return;
                }

                int objectID = 0;
                // Prefixes other than the unassigned one are exactly two characters, so "HO12"
                // gives prefix "HO" and object ID 12. A string of two characters or fewer, or one
                // whose remainder is not an integer, throws. The prefix keeps its original case.
                bool objectIDWasParsed = idString.Length > 2 && Int32.TryParse(idString.Substring(2), out objectID);
                if (!objectIDWasParsed)
                    throw new ArgumentException(string.Format("ID for object {0} could not be split correctly.", idString), "idString");

                this.ObjectID = objectID;
                this.IDPrefix = idString.Substring(0, 2);
            }

            /// <summary>
            /// The type of row this ID identifies, e.g. CL for cluster or HO for host.
            /// </summary>
            public string IDPrefix { get; private set; }

            /// <summary>
            /// The ID of the row in the database.
            /// </summary>
            public int ObjectID { get; private set; }
        }

        /// <summary>
        /// Container for the different IDs identifying a path through the cluster tree to a certain object (host or VM).
        /// </summary>
        private class ClusterPath : List<ClusterPathID>
        {
            // these are hard-coded as numbers or strings in the database so changing here requires change in the database too.
            
            /// <summary>
            /// ID prefix for the cluster row.
            /// </summary>
            public const string ROWPREFIX_CLUSTER = "CL";
            /// <summary>
            /// ID prefix for host rows.
            /// </summary>
            public const string ROWPREFIX_HOST = "HO";
            /// <summary>
            /// ID prefix for VM pool rows.
            /// </summary>
            public const string ROWPREFIX_POOL = "PO";
            /// <summary>
            /// ID prefix for VM rows.
            /// </summary>
            public const string ROWPREFIX_VM = "VM";
            /// <summary>
            /// ID prefix for unassigned rows.
            /// </summary>
            public const string ROWPREFIX_UNASSIGNED = "UNA";

            public ClusterPath(string pathIDString)
            {
                // A path is the row IDs joined by underscores from the tree root down, e.g.
                // "CL5_HO12" gives [CL5, HO12]. An empty string still yields one empty part, which
                // ClusterPathID rejects, so every path holds at least one ID.
                string[] pathIDSplit = pathIDString.Split(new char[] { '_' });
                foreach (string idPart in pathIDSplit)
                {
                    this.Add(new ClusterPathID(idPart));
                }
            }
        }

        #endregion
    }
}
