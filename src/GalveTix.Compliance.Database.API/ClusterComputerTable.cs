/*
 * Queries ClusterComputer rows through the session. It lists a cluster's links, and it deletes the
 * links between one computer and one cluster, handing each query to the base class's Collect or
 * Remove.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The links of host computers to clusters.
    /// </summary>
    public class ClusterComputerTable : TableBase<ClusterComputer>
    {
        public ClusterComputerTable(XpoSession session)
            : base(session)
        {
        }

        public List<ClusterComputer> GetAllByClusterID(int clusterID)
        {
            return Collect(Session.Query<ClusterComputer>().Where(c => c.ClusterID == clusterID));
        }

        /// <summary>
        /// Both IDs must match, so a computer linked to several clusters keeps its other links.
        /// Where the same pair is linked more than once, every one of those rows matches.
        /// </summary>
        public void RemoveByComplianceComputerIDClusterID(int complianceComputerID, int clusterID)
        {
            Remove(Session.Query<ClusterComputer>().Where(c => c.ComplianceComputerID == complianceComputerID && c.ClusterID == clusterID));
        }
    }
}
