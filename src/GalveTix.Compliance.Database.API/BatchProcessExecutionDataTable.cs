/*
 * Reads the named values stored for batch process executions, selecting the rows of one execution
 * through a LINQ query on the session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the values given to batch process executions.
    /// </summary>
    public class BatchProcessExecutionDataTable : TableBase<BatchProcessExecutionData, BatchProcessExecutionDataCollection>
    {
        public BatchProcessExecutionDataTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Gathers every data row whose BatchProcessExecutionID matches into a collection, whatever
        /// name each row has.
        /// </summary>
        public BatchProcessExecutionDataCollection GetAllByBatchProcessExecutionID(int batchProcessExecutionID)
        {
            return Collect(Session.Query<BatchProcessExecutionData>().Where(r => r.BatchProcessExecutionID == batchProcessExecutionID));
        }
    }
}
