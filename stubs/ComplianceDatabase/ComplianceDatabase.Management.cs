// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views of the management dashboard.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterManagement()
        {
            XpoSession.RegisterView(session => ComplianceOperatorDashboardRows(session));
        }

        /// <summary>
        /// The view ComplianceOperatorDashboardView: the signed-in operator's dashboard widgets, each with its
        /// widget's configuration.
        /// </summary>
        private static IEnumerable<ComplianceOperatorDashboardView> ComplianceOperatorDashboardRows(XpoSession session)
        {
            int? operatorID = CurrentOperatorID(session);
            Dictionary<int, DashboardWidget> widgets = session.Query<DashboardWidget>().ToDictionary(w => w.DashboardWidgetID);
            return session.Query<ComplianceOperatorDashboardWidget>().Where(w => w.ComplianceOperatorID == operatorID && widgets.ContainsKey(w.DashboardWidgetID)).ToList()
                .Select(w => new ComplianceOperatorDashboardView
                {
                    ComplianceOperatorDashboardWidgetID = w.ComplianceOperatorDashboardWidgetID,
                    DashboardWidgetID = w.DashboardWidgetID,
                    DisplayOrder = w.DisplayOrder,
                    WidgetConfig = widgets[w.DashboardWidgetID].WidgetConfig,
                    CustomSettings = w.CustomSettingsNullable
                });
        }
    }
}
