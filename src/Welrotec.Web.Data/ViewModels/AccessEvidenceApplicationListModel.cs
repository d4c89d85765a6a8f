using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application that an access evidence is linked to, as its edit page lists it.
    /// </summary>
    public class AccessEvidenceApplicationListModel
    {
        [Key]
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }
    }
}
