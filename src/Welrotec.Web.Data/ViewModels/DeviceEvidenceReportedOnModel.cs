using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// When the inventory manager's computer of a device last reported inventory.
    /// </summary>
    public class DeviceEvidenceReportedOnModel
    {
        public int ComputerID { get; set; }

        public DateTime? HardwareReportDate { get; set; }

        public DateTime? SoftwareReportDate { get; set; }
    }
}
