using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A licence allocated to a user, with the edit's unsaved changes.
    /// </summary>
    public class UserRelatedLicensesModel
    {
        [Key]
        public string ID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int? ComplianceUserID { get; set; }

        public int? SoftwareLicenseAllocationID { get; set; }

        public string LicenseName { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }
    }
}
