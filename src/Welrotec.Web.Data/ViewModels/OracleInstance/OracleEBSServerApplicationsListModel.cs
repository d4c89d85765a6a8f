using System;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An EBS application of an Oracle EBS server instance.
    /// </summary>
    public class OracleEBSServerApplicationsListModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Application { get; set; }

        public string Computer { get; set; }

        public DateTime? LastInventoryDate { get; set; }
    }
}
