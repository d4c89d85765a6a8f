using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A widget of a dashboard template, at its place in the display order.
    /// </summary>
    public class DashboardTemplateWidget : DatabaseObject
    {
        [Key(true)]
        public int DashboardTemplateWidgetID { get; set; }

        public int DashboardTemplateID { get; set; }

        public int DashboardWidgetID { get; set; }

        public int DisplayOrder { get; set; }

        public string CustomSettingsNullable { get; set; }

        public string Comment { get; set; }
    }
}
