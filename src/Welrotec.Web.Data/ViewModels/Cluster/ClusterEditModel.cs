using System;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Cluster
{
    /// <summary>
    /// A cluster of virtualization hosts, as its form edits it, with the hosts that the edit added to it and removed from it.
    /// </summary>
    public class ClusterEditModel
    {
        public ClusterEditModel()
        {
            Hosts = new ListChanges<int>();
        }

        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The type of cluster (ClusterTypeID).
        /// </summary>
        public int Type { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// What reported the cluster (its inventory agent).
        /// </summary>
        public string Source { get; set; }

        public int InventorySourceTypeID { get; set; }

        public ListChanges<int> Hosts { get; set; }
    }
}
