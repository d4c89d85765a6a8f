namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A widget of the operator's dashboard, as it is rendered.
    /// </summary>
    public class WidgetDetail
    {
        public int ComplianceOperatorDashboardWidgetID { get; set; }

        public int DashboardWidgetID { get; set; }

        public string PartialView { get; set; }

        public string Action { get; set; }

        public int ColumnSpan { get; set; }

        public string WidgetConfig { get; set; }

        public string CustomSettings { get; set; }
    }
}
