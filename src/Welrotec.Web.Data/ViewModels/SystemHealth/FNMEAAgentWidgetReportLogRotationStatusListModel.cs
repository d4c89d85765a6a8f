using System;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The report log rotation status of an agent of FlexNet Manager for Engineering Applications (FNMEA): its connection and when it last delivered reports.
    /// </summary>
    public class FNMEAAgentWidgetReportLogRotationStatusListModel
    {
        public int ComplianceConnectionID { get; set; }

        public string AgentName { get; set; }

        public DateTime? LastReportDate { get; set; }
    }
}
