// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views of the management dashboard.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterManagement()
        {
            XpoSession.RegisterView(session => ComplianceOperatorDashboardRows(session));

            // dbo.Gadget_GetNewComputers(@Months): the computers first recorded in the last 30 days, and those not
            // inventoried in the last @Months months.
            XpoSession.RegisterProcedure("dbo.Gadget_GetNewComputers", (session, args) =>
            {
                int months = Convert.ToInt32(args[0] is OperandValue ? ((OperandValue)args[0]).Value : args[0]);
                var computers = session.Query<ComplianceComputer>().ToList();
                return new[] { ManagementRow(
                    "NewComputers", computers.Count(c => c.CreationDate >= DateTime.Today.AddDays(-30)),
                    "MissingComputers", computers.Count(c => !c.InventoryDate.HasValue || c.InventoryDate.Value < DateTime.Today.AddMonths(-months))) };
            });
            // dbo.Gadget_GetUnresolvedPurchases: the purchase lines neither processed into licences nor cancelled.
            XpoSession.RegisterProcedure("dbo.Gadget_GetUnresolvedPurchases", (session, args) =>
                new[] { ManagementRow("UnresolvedPurchases", session.Query<PurchaseOrderDetail>().Count(d => d.ProcessedByIDNullable == null && d.PurchaseOrderDetailStatusID != c_CancelledPurchaseStatusID)) });
            // dbo.Gadget_PaymentsDue: the payments not yet made that fall due in the next 30 days, the earliest first.
            XpoSession.RegisterProcedure("dbo.Gadget_PaymentsDue", (session, args) =>
                session.Query<PaymentScheduleDetail>().Where(d => d.PaymentDateNullable == null && d.DueDateNullable.HasValue && d.DueDateNullable.Value <= DateTime.Today.AddDays(30))
                    .OrderBy(d => d.DueDateNullable).ToList()
                    .Select(d => ManagementRow("PaymentScheduleDetailID", d.PaymentScheduleDetailID, "DueDate", d.DueDateNullable.Value, "Amount", d.BudgetedAmountNullable ?? 0m)).ToList());
        }

        /// <summary>
        /// The purchase line status Cancelled (PurchaseOrderDetailStatus).
        /// </summary>
        private const int c_CancelledPurchaseStatusID = 3;

        /// <summary>
        /// A row of a procedure's result, from column names and values in turn.
        /// </summary>
        private static IDictionary<string, object> ManagementRow(params object[] namesAndValues)
        {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                row[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return row;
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
