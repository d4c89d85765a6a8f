using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A widget on an operator's dashboard, at its place in the display order.
    /// </summary>
    public class ComplianceOperatorDashboardWidget : DatabaseObject
    {
        [Key(true)]
        public int ComplianceOperatorDashboardWidgetID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public int DashboardWidgetID { get; set; }

        public int DisplayOrder { get; set; }

        public string CustomSettingsNullable { get; set; }

        public string CommentNullable { get; set; }
    }
}
