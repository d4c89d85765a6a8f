using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A licence that a user is responsible for (manages or owns).
    /// </summary>
    public class UserResponsiblityLicensesModel
    {
        [Key]
        public int SoftwareLicenseID { get; set; }

        public int? ComplianceUserID { get; set; }

        public string LicenseName { get; set; }
    }
}
