// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the data inputs (imports and their batch process
// executions), each computing its answer from the stored rows.
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;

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
        /// dbo.BeaconGetByBusinessImportExecutionStatusID: not yet in the stand-in (data inputs, issue of area 20).
        /// </summary>
        public Beacon BeaconGetByBusinessImportExecutionStatusID(int taskExecutionStatusID)
        {
            throw new NotSupportedException("dbo.BeaconGetByBusinessImportExecutionStatusID");
        }

        /// <summary>
        /// dbo.GetPurchaseOrderImportSummary: not yet in the stand-in (data inputs, issue of area 20).
        /// </summary>
        public PurchaseOrderImportSummary GetPurchaseOrderImportSummary(DateTime importStartTime, DateTime importEndTime, string operatorLogin)
        {
            throw new NotSupportedException("dbo.GetPurchaseOrderImportSummary");
        }
    }
}
