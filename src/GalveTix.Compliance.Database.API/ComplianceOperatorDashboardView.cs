using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The view of the signed-in operator's dashboard widgets with each widget's configuration.
    /// </summary>
    public class ComplianceOperatorDashboardView : DatabaseObject
    {
        [Key]
        public int ComplianceOperatorDashboardWidgetID { get; set; }

        public int DashboardWidgetID { get; set; }

        public int DisplayOrder { get; set; }

        public string WidgetConfig { get; set; }

        public string CustomSettings { get; set; }
    }
}
