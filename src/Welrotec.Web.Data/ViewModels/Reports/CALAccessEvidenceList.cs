using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// An access evidence found accessed on servers, as the CAL usage inventory lists it.
    /// </summary>
    public class CALAccessEvidenceList
    {
        [Key]
        public int AccessEvidenceID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public string Publisher { get; set; }

        public int Servers { get; set; }

        public int AccessingUsers { get; set; }

        public int AccessingDevices { get; set; }
    }
}
