using System;
using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels.Cluster
{
    /// <summary>
    /// A row of the virtual computers tree: a cluster (or the row of the hosts in no cluster), a host, a virtual machine pool or a virtual machine.
    /// </summary>
    public class VirtualComputersTreeModel
    {
        [Key]
        /// <summary>
        /// The path of IDs from the top row down, joined by "_": "CL" and a cluster ID or "UNA", then "HO" and a host's computer ID, "PO" and a pool's number, "VM" and a computer ID.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The ID of the row above; null for a top row.
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// The ID prefix of the row: CL, UNA, HO, PO or VM.
        /// </summary>
        public string RowType { get; set; }

        /// <summary>
        /// The ID of the cluster or computer; for a pool, its number (the lowest computer ID among its virtual machines).
        /// </summary>
        public int ObjectID { get; set; }

        public string Name { get; set; }

        public int TreeLevel { get; set; }

        public bool HasChildren { get; set; }
    }
}
