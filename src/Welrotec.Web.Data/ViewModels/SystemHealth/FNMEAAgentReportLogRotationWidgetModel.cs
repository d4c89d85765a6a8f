using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The FNMEA agents' report log rotation widget of the system health page.
    /// </summary>
    public class FNMEAAgentReportLogRotationWidgetModel
    {
        public List<FNMEAAgentWidgetReportLogRotationStatusListModel> StatusList { get; set; }

        public bool FNMEAAgentsConfigured { get; set; }
    }
}
