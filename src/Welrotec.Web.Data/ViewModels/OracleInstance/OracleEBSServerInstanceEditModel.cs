using System;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An Oracle EBS server instance for edit.
    /// </summary>
    public class OracleEBSServerInstanceEditModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Application { get; set; }

        public string Computer { get; set; }

        public DateTime? LastInventoryDate { get; set; }

        public bool IsLicensable { get; set; }
    }
}
