/*
 * Describes a computer by name, domain and operating system, together with the user it belongs to.
 */
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A computer assigned to a user.
    /// </summary>
    public class UserComputersModel
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no user ID.
        /// </summary>
        public int? ComplianceUserID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public string OperatingSystem { get; set; }
    }
}
