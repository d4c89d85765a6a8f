using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A server on which inventory found the access evidence accessed, with the user who accessed it.
    /// </summary>
    public class AccessEvidenceComputerListModel
    {
        [Key]
        public string AccessEvidenceComputerListModelKey { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }
    }
}
