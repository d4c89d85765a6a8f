// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the data inputs (imports and their batch process
// executions), each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.GetMostRecentBatchProcessExecutionForOperatorLogin: the latest started execution of the type that the operator requested.
        /// </summary>
        public BatchProcessExecution GetMostRecentBatchProcessExecutionForOperatorLogin(string operatorLogin, int batchProcessTypeID)
        {
            return m_Layer.GetXpoSession().Query<BatchProcessExecution>().AsEnumerable()
                .Where(e => e.BatchProcessTypeID == batchProcessTypeID && String.Equals(e.OperatorLogin, operatorLogin, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(e => e.StartTime)
                .ThenByDescending(e => e.BatchProcessExecutionID)
                .FirstOrDefault();
        }

        /// <summary>
        /// dbo.BeaconGetByBusinessImportExecutionStatusID: the inventory beacon that ran the execution of the business import; null where none did.
        /// </summary>
        public Beacon BeaconGetByBusinessImportExecutionStatusID(int taskExecutionStatusID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            TaskExecutionStatus execution = session.Query<TaskExecutionStatus>().FirstOrDefault(t => t.TaskExecutionStatusID == taskExecutionStatusID);
            if (execution == null || execution.BeaconID == null)
            {
                return null;
            }
            return session.Query<Beacon>().FirstOrDefault(b => b.BeaconID == execution.BeaconID.Value);
        }

        /// <summary>
        /// dbo.GetPurchaseOrderImportSummary: how many purchase order lines, licenses and applications the operator's
        /// import changed between its start and its end (by their history), and how many of them have alerts raised in that time.
        /// </summary>
        public PurchaseOrderImportSummary GetPurchaseOrderImportSummary(DateTime importStartTime, DateTime importEndTime, string operatorLogin)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var changed = session.Query<ComplianceHistory>().ToList()
                .Where(h => h.HistoryDate >= importStartTime && h.HistoryDate <= importEndTime && String.Equals(h.OperatorLogin, operatorLogin, StringComparison.OrdinalIgnoreCase))
                .ToList();
            var alerts = session.Query<Alert>().ToList().Where(a => !a.Ignored && a.CreationDate >= importStartTime && a.CreationDate <= importEndTime).ToList();
            Func<string, HashSet<int>> changedOf = type => new HashSet<int>(changed.Where(h => h.ObjectType == type).Select(h => h.ObjectID));
            HashSet<int> details = changedOf("PurchaseOrderDetail");
            HashSet<int> licenses = changedOf("SoftwareLicense");
            HashSet<int> titles = changedOf("SoftwareTitle");
            return new PurchaseOrderImportSummary
            {
                PurchaseOrderDetailCount = details.Count,
                PurchaseOrderDetailAlertCount = alerts.Where(a => a.PurchaseOrderDetailIDNullable != null && details.Contains(a.PurchaseOrderDetailIDNullable.Value)).Select(a => a.PurchaseOrderDetailIDNullable).Distinct().Count(),
                SoftwareLicenseCount = licenses.Count,
                SoftwareLicenseAlertCount = alerts.Where(a => a.SoftwareLicenseIDNullable != null && licenses.Contains(a.SoftwareLicenseIDNullable.Value)).Select(a => a.SoftwareLicenseIDNullable).Distinct().Count(),
                SoftwareTitleCount = titles.Count,
                SoftwareTitleAlertCount = alerts.Where(a => a.SoftwareTitleIDNullable != null && titles.Contains(a.SoftwareTitleIDNullable.Value)).Select(a => a.SoftwareTitleIDNullable).Distinct().Count()
            };
        }
    }
}
