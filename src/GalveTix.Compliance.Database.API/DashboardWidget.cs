using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A widget that dashboards can show; its configuration (JSON) names the action and partial view that render it.
    /// </summary>
    public class DashboardWidget : DatabaseObject
    {
        [Key]
        public int DashboardWidgetID { get; set; }

        public string DefaultName { get; set; }

        public string NameResourceName { get; set; }

        public string WidgetConfig { get; set; }
    }
}
