using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A user offered by the user search: its names, account and domain, status, and whether the search includes it.
    /// </summary>
    public class UserSearchModel
    {
        [Key]
        public int ComplianceUserID { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string SAMAccountName { get; set; }

        public string DomainFlatName { get; set; }

        public int UserStatus { get; set; }

        public bool IsIncluded { get; set; }
    }
}
