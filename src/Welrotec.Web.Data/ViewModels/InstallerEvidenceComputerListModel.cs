using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer on which inventory found the installer evidence.
    /// </summary>
    public class InstallerEvidenceComputerListModel
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string Domain { get; set; }
    }
}
