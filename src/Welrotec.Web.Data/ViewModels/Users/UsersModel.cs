/*
 * Holds one row of the users list: names, email, account and domain, job title, status, and the
 * location, corporate unit and cost center shown for the user.
 */
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A user of the users list, with its custom properties.
    /// </summary>
    public class UsersModel
    {
        /// <summary>
        /// The Key attribute marks this ID as the identity of each row.
        /// </summary>
        [Key]
        public int ComplianceUserID { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string SAMAccountName { get; set; }

        public string Domain { get; set; }

        public string JobTitle { get; set; }

        public int ComplianceUserStatusID { get; set; }

        public string Location { get; set; }

        public string CorporateUnit { get; set; }

        public string CostCenter { get; set; }
    }
}
