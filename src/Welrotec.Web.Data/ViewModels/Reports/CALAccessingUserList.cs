using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// A user accessing a server, as the CAL usage inventory lists it.
    /// </summary>
    public class CALAccessingUserList
    {
        [Key]
        public string CALAccessingUserListKey { get; set; }

        public int ComplianceUserID { get; set; }

        public string UserName { get; set; }

        public string UserDomain { get; set; }

        public string ServerName { get; set; }

        public string AccessEvidence { get; set; }
    }
}
