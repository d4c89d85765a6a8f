using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer on which inventory found the file evidence.
    /// </summary>
    public class FileEvidenceComputerListModel
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string Domain { get; set; }
    }
}
