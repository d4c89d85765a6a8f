using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// A server that users and devices access, as the CAL usage inventory lists it.
    /// </summary>
    public class CALServerList
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public string ServerName { get; set; }

        public string Domain { get; set; }

        public int AccessingUsers { get; set; }

        public int AccessingDevices { get; set; }
    }
}
