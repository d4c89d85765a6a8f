using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application that an evidence is linked to, as the evidence edit page lists it.
    /// </summary>
    public class EvidenceApplicationListModel
    {
        [Key]
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// For file evidence, the rule for the file's existence.
        /// </summary>
        public int ExistenceRule { get; set; }
    }
}
