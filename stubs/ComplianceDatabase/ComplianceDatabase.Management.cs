// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and procedures of the management dashboard
// (the widgets' figures, each computed from the stored rows), and of the model query snapshots'
// change tracking (each view's rows compared with those its snapshot session last saw).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalveTix.Database;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterManagement()
        {
            XpoSession.RegisterView(session => ComplianceOperatorDashboardRows(session));

            XpoSession.RegisterView(session => new[] { new AssetsAwaitingInventory { Count = session.Query<Asset>().Count(a => a.InventoryDate == null && a.InventoryDateManual == null) } });

            // dbo.Gadget_GetLicenseCompliance: the licences, those consumed beyond their entitlements, and the rest.
            XpoSession.RegisterProcedure("dbo.Gadget_GetLicenseCompliance", (session, args) =>
            {
                var compliance = LicenseCompliance(session);
                return new[] { ManagementRow("Licenses", compliance.Count, "InBreach", compliance.Count(c => c.InBreach), "Compliant", compliance.Count(c => !c.InBreach)) };
            });
            // dbo.Gadget_GetLicenseOptimization(@Threshold): the licences with at least @Threshold entitlements unused.
            XpoSession.RegisterProcedure("dbo.Gadget_GetLicenseOptimization", (session, args) =>
            {
                int threshold = ManagementArgument(args[0]);
                return new[] { ManagementRow("OptimisableLicenses", LicenseCompliance(session).Count(c => c.Entitlements - c.Consumption >= threshold)) };
            });
            // dbo.Gadget_GetPublishersInBreach(@Top): the @Top publishers with the most licences in breach.
            XpoSession.RegisterProcedure("dbo.Gadget_GetPublishersInBreach", (session, args) =>
            {
                int top = ManagementArgument(args[0]);
                Dictionary<int, string> publishers = session.Query<Vendor>().ToDictionary(v => v.VendorID, v => v.VendorName);
                return LicenseCompliance(session).Where(c => c.InBreach && c.License.PublisherIDNullable.HasValue)
                    .GroupBy(c => c.License.PublisherIDNullable.Value)
                    .OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(top)
                    .Select(g => ManagementRow("PublisherId", g.Key, "PublisherName", publishers.ContainsKey(g.Key) ? publishers[g.Key] : null, "BreachCount", g.Count())).ToList();
            });
            // dbo.Gadget_GetLicenseCoverage: the consumption covered by entitlements, then the consumption beyond them.
            XpoSession.RegisterProcedure("dbo.Gadget_GetLicenseCoverage", (session, args) =>
            {
                var compliance = LicenseCompliance(session);
                return new[]
                {
                    ManagementRow("Count", compliance.Sum(c => Math.Min(c.Consumption, c.Entitlements))),
                    ManagementRow("Count", compliance.Sum(c => Math.Max(c.Consumption - c.Entitlements, 0)))
                };
            });
            // dbo.Gadget_GetUnassignedInventory: the computers assigned to no user and no location.
            XpoSession.RegisterProcedure("dbo.Gadget_GetUnassignedInventory", (session, args) =>
                new[] { ManagementRow("UnassignedComputers", session.Query<ComplianceComputer>().Count(c => c.AssignedUserIDNullable == null && c.LocationID == null)) });
            // dbo.Gadget_GetInventoryIssues: the computers never inventoried.
            XpoSession.RegisterProcedure("dbo.Gadget_GetInventoryIssues", (session, args) =>
                new[] { ManagementRow("NotInventoried", session.Query<ComplianceComputer>().Count(c => c.InventoryDate == null)) });
            // dbo.Gadget_PlannedPayments: the budgeted amounts of the payments not yet made, by the month they fall due
            // in, over the next twelve months.
            XpoSession.RegisterProcedure("dbo.Gadget_PlannedPayments", (session, args) =>
            {
                DateTime today = DateTime.Today, end = today.AddMonths(12);
                return session.Query<PaymentScheduleDetail>().Where(d => d.PaymentDateNullable == null && d.DueDateNullable.HasValue
                        && d.DueDateNullable.Value >= today && d.DueDateNullable.Value < end).ToList()
                    .GroupBy(d => new DateTime(d.DueDateNullable.Value.Year, d.DueDateNullable.Value.Month, 1))
                    .OrderBy(g => g.Key)
                    .Select(g => ManagementRow("Month", g.Key, "Amount", g.Sum(d => d.BudgetedAmountNullable ?? 0m))).ToList();
            });
            // dbo.Gadget_PaymentOptimization: the payments made for more than their budget, the largest overspend first.
            XpoSession.RegisterProcedure("dbo.Gadget_PaymentOptimization", (session, args) =>
                session.Query<PaymentScheduleDetail>().Where(d => d.ActualAmountNullable.HasValue && d.BudgetedAmountNullable.HasValue && d.ActualAmountNullable.Value > d.BudgetedAmountNullable.Value).ToList()
                    .OrderByDescending(d => d.ActualAmountNullable.Value - d.BudgetedAmountNullable.Value)
                    .Select(d => ManagementRow("PaymentScheduleDetailID", d.PaymentScheduleDetailID, "BudgetedAmount", d.BudgetedAmountNullable.Value,
                        "ActualAmount", d.ActualAmountNullable.Value, "Overspend", d.ActualAmountNullable.Value - d.BudgetedAmountNullable.Value)).ToList());

            // dbo.Gadget_GetNewComputers(@Months): the computers first recorded in the last 30 days, and those not
            // inventoried in the last @Months months.
            XpoSession.RegisterProcedure("dbo.Gadget_GetNewComputers", (session, args) =>
            {
                int months = ManagementArgument(args[0]);
                DateTime today = DateTime.Today, createdSince = today.AddDays(-30), inventoriedSince = today.AddMonths(-months);
                var computers = session.Query<ComplianceComputer>().ToList();
                return new[] { ManagementRow(
                    "NewComputers", computers.Count(c => c.CreationDate >= createdSince),
                    "MissingComputers", computers.Count(c => !c.InventoryDate.HasValue || c.InventoryDate.Value < inventoriedSince)) };
            });
            // dbo.Gadget_GetUnresolvedPurchases: the purchase lines neither processed into licences nor cancelled.
            XpoSession.RegisterProcedure("dbo.Gadget_GetUnresolvedPurchases", (session, args) =>
                new[] { ManagementRow("UnresolvedPurchases", session.Query<PurchaseOrderDetail>().Count(d => d.ProcessedByIDNullable == null && d.PurchaseOrderDetailStatusID != c_CancelledPurchaseStatusID)) });
            // dbo.Gadget_PaymentsDue: the payments not yet made that fall due in the next 30 days, the earliest first.
            XpoSession.RegisterProcedure("dbo.Gadget_PaymentsDue", (session, args) =>
            {
                DateTime dueBy = DateTime.Today.AddDays(30);
                return session.Query<PaymentScheduleDetail>().Where(d => d.PaymentDateNullable == null && d.DueDateNullable.HasValue && d.DueDateNullable.Value <= dueBy)
                    .OrderBy(d => d.DueDateNullable).ToList()
                    .Select(d => ManagementRow("PaymentScheduleDetailID", d.PaymentScheduleDetailID, "DueDate", d.DueDateNullable.Value, "Amount", d.BudgetedAmountNullable ?? 0m)).ToList();
            });

            // dbo.SyncDependencies(@viewName): records the tables a view reads for change tracking. The stand-in tracks
            // a view's changes by its rows (see GetChangedKeys), so it only checks that it knows the view.
            XpoSession.RegisterProcedure("dbo.SyncDependencies", (session, args) =>
            {
                string viewName = (string)Parameter(args, "@viewName").Value;
                session.PrintMessage("Dependencies of " + viewName + " (" + TrackedView(viewName).FullName + ") synchronised.");
                return null;
            });
            // dbo.GetChangedKeys(@viewName, @keyName, @sessionUid OUTPUT, @generation OUTPUT, @rebuild OUTPUT): the keys
            // of the view's rows added, changed or removed since the generation of the snapshot session; a new
            // session (or a generation that is not the session's last) asks for a rebuild.
            XpoSession.RegisterProcedure("dbo.GetChangedKeys", (session, args) =>
            {
                string viewName = (string)Parameter(args, "@viewName").Value;
                string keyName = (string)Parameter(args, "@keyName").Value;
                DatabaseParameter sessionUid = Parameter(args, "@sessionUid");
                DatabaseParameter generation = Parameter(args, "@generation");
                Type viewType = TrackedView(viewName);
                PropertyInfo key = viewType.GetProperty(keyName);
                PropertyInfo[] columns = viewType.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
                Dictionary<object, string> rows = session.Query(viewType).Cast<object>().ToList()
                    .ToDictionary(row => key.GetValue(row), row => String.Join("|", columns.Select(p => Convert.ToString(p.GetValue(row)))));
                lock (s_ChangeTracking)
                {
                    Tuple<long, Dictionary<object, string>> seen;
                    string uid = sessionUid.Value as string;
                    if (String.IsNullOrEmpty(uid) || !s_ChangeTracking.TryGetValue(uid, out seen))
                    {
                        uid = Guid.NewGuid().ToString();
                        seen = null;
                    }
                    long last = seen == null ? 0 : seen.Item1;
                    Parameter(args, "@rebuild").Value = seen == null || Convert.ToInt64(generation.Value ?? 0L) != last;
                    var changed = seen == null ? new List<object>()
                        : rows.Where(r => !seen.Item2.ContainsKey(r.Key) || seen.Item2[r.Key] != r.Value).Select(r => r.Key)
                            .Concat(seen.Item2.Keys.Where(k => !rows.ContainsKey(k))).ToList();
                    s_ChangeTracking[uid] = Tuple.Create(last + 1, rows);
                    sessionUid.Value = uid;
                    generation.Value = last + 1;
                    return changed.Select(k => ManagementRow(keyName, k)).ToList();
                }
            });
        }

        /// <summary>
        /// The rows of each view that each snapshot session (by its UID) last saw, with the session's generation.
        /// </summary>
        private static readonly Dictionary<string, Tuple<long, Dictionary<object, string>>> s_ChangeTracking = new Dictionary<string, Tuple<long, Dictionary<object, string>>>();

        /// <summary>
        /// The classes of the views (and tables) that query snapshots may track, by the name of the view: the first
        /// public class of the logic and the database API assemblies mapped to each name, gathered once.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Type>> s_TrackedViews = new Lazy<Dictionary<string, Type>>(() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("Welrotec.Web.Logic,") || a.FullName.StartsWith("GalveTix.Compliance.Database.API,"))
                .SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && t.IsPublic)
                .GroupBy(t => new DevExpress.Xpo.Metadata.XPClassInfo(t).TableName)
                .ToDictionary(g => g.Key, g => g.First()));

        /// <summary>
        /// The class of the view (or table) of the name that a query snapshot tracks.
        /// </summary>
        private static Type TrackedView(string viewName)
        {
            Type viewType;
            if (!s_TrackedViews.Value.TryGetValue(viewName, out viewType))
            {
                throw new NotSupportedException("dbo." + viewName);
            }
            return viewType;
        }

        /// <summary>
        /// The purchase line status Cancelled (PurchaseOrderDetailStatus).
        /// </summary>
        private const int c_CancelledPurchaseStatusID = 3;

        /// <summary>
        /// A procedure's integer argument, given as a value or as an OperandValue.
        /// </summary>
        private static int ManagementArgument(object argument)
        {
            return Convert.ToInt32(ArgumentValue(argument));
        }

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
