using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An access evidence as the evidence search finds it.
    /// </summary>
    public class AccessEvidenceSearchModel
    {
        [Key]
        public int AccessEvidenceID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public string Publisher { get; set; }

        public int Matches { get; set; }
    }
}
