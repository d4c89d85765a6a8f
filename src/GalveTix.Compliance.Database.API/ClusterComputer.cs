/*
 * Links one computer to one cluster, with a port status and the inventory source type of the link.
 * ClusterComputerTable reads these rows by cluster and deletes them by computer and cluster.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of a host computer to the cluster that it belongs to.
    /// </summary>
    public class ClusterComputer : DatabaseObject
    {
        public ClusterComputer()
        {
        }

        /// <summary>
        /// Fills every column but the key, which Key(true) leaves to be generated when the row is
        /// stored.
        /// </summary>
        public ClusterComputer(int clusterID, int complianceComputerID, int portStatusID, int complianceComputerInventorySourceTypeID)
        {
            ClusterID = clusterID;
            ComplianceComputerID = complianceComputerID;
            PortStatusID = portStatusID;
            ComplianceComputerInventorySourceTypeID = complianceComputerInventorySourceTypeID;
        }

        [Key(true)]
        public int ClusterComputerID { get; set; }

        public int ClusterID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int PortStatusID { get; set; }

        public int ComplianceComputerInventorySourceTypeID { get; set; }
    }
}
