using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A licence allocated to a user, as the licences grid of the user's edit page adds and changes it.
    /// </summary>
    public class UserLicensesConsumptionModel
    {
        [Key]
        public string ID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int? ComplianceUserID { get; set; }

        public int? SoftwareLicenseAllocationID { get; set; }

        public int SoftwareLicenseAllocationStatus { get; set; }
    }
}
