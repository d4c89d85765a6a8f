using System;
using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels.Cluster
{
    /// <summary>
    /// A virtual machine that runs on a host of a cluster.
    /// </summary>
    public class VMsListModel
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public int HostId { get; set; }

        public string HostName { get; set; }
    }
}
