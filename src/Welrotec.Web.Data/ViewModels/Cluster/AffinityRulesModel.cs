using System;
using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels.Cluster
{
    /// <summary>
    /// A host of a cluster, or a virtual machine on it, with its processor affinity; the virtual machines are the children of their host.
    /// </summary>
    public class AffinityRulesModel
    {
        [Key]
        /// <summary>
        /// "HO" and the host's computer ID; for a virtual machine, its host's ID, "_VM" and its computer ID.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The host's ID for a virtual machine; null for a host.
        /// </summary>
        public string ParentID { get; set; }

        public int ComputerID { get; set; }

        public string Name { get; set; }

        public bool IsHost { get; set; }

        public bool? AffinityEnabled { get; set; }

        public string CPUAffinity { get; set; }

        public string CoreAffinity { get; set; }

        public bool HasChildren { get; set; }
    }
}
