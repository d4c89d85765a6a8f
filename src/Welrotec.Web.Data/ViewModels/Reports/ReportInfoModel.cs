using System;
using System.Globalization;

namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// What the report page shows of a report besides its results: title, description, what may be done with it,
    /// and when its snapshot and the last reconcile were taken.
    /// </summary>
    public class ReportInfoModel
    {
        public int ReportId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsNew { get; set; }

        public bool IsEditable { get; set; }

        public bool IsCopyable { get; set; }

        public DateTime? SnapshotDate { get; set; }

        public DateTime? LastReconcileDate { get; set; }

        public string SavedSearchLink { get; set; }

        public string SavedSearchFilter { get; set; }

        /// <summary>
        /// The built-in reports whose access right is other than the reports' own.
        /// </summary>
        public static class BuiltInReports
        {
            private static readonly System.Collections.Generic.Dictionary<int, string> s_OverrideActions = new System.Collections.Generic.Dictionary<int, string>();

            /// <summary>
            /// The action whose right the built-in report with the system ID needs instead of the reports' own
            /// (checked against the entity "Reports"); null for a report that needs the reports' own right.
            /// No built-in report of the program's files names such an action.
            /// </summary>
            public static string GetBuitlInReportOverrideAction(int systemId)
            {
                string action;
                return s_OverrideActions.TryGetValue(systemId, out action) ? action : null;
            }
        }

        /// <summary>
        /// The query context under which a report's results are kept in snapshots.
        /// </summary>
        public static string GetQueryContext(int reportId)
        {
            return "Reports/Report/" + reportId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
