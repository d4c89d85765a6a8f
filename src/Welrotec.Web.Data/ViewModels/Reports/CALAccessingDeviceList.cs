using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// A device accessing a server, as the CAL usage inventory lists it.
    /// </summary>
    public class CALAccessingDeviceList
    {
        [Key]
        public string CALAccessingDeviceListKey { get; set; }

        public int ComplianceComputerID { get; set; }

        public string DeviceName { get; set; }

        public string ServerName { get; set; }

        public string AccessEvidence { get; set; }
    }
}
