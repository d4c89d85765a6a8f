using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A domain offered by the domain search of a user's edit page.
    /// </summary>
    public class DomainSearchModel
    {
        [Key]
        public int ComplianceDomainID { get; set; }

        public string FlatName { get; set; }

        public string QualifiedName { get; set; }
    }
}
