using System;
using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels.Cluster
{
    /// <summary>
    /// A virtualization host, as the host lists of a cluster show it.
    /// </summary>
    public class HostListModel
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public string InventorySource { get; set; }

        /// <summary>
        /// The virtual machines that run on the host.
        /// </summary>
        public int NumberOfVMs { get; set; }
    }
}
