/*
 * Carries a dashboard's widgets, the widgets and dashboard templates that can be picked, and an
 * OperatorDashboardInfo, all as plain properties.
 */
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class DashboardModel
    {
        public List<WidgetDetail> Widgets { get; set; }

        public StringWithMultiKey<int> AvailableWidgets { get; set; }

        public StringWithKey<int> AvailableDashboardTemplates { get; set; }

        public OperatorDashboardInfo OperatorDashboardInfo { get; set; }
    }
}
