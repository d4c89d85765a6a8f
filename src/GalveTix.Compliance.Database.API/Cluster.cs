/*
 * Stores one cluster of virtualization hosts: its type, name and namespace, and the inventory
 * agent, date and source type that reported it. ClusterComputer rows link host computers to it by
 * ClusterID.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A cluster of virtualization hosts.
    /// </summary>
    public class Cluster : DatabaseObject
    {
        [Key(true)]
        public int ClusterID { get; set; }

        public int ClusterTypeID { get; set; }

        public string Name { get; set; }

        public string Namespace { get; set; }

        public System.DateTime? InventoryDateNullable { get; set; }

        public string InventoryAgent { get; set; }

        public int ComplianceComputerInventorySourceTypeID { get; set; }
    }
}
