using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An installer evidence as the evidence search finds it.
    /// </summary>
    public class InstallerEvidenceSearchModel
    {
        [Key]
        public int InstallerEvidenceID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public int Matches { get; set; }
    }
}
