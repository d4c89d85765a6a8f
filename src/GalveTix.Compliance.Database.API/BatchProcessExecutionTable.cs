/*
 * Finds a batch process execution by its GUID rather than by its numeric key.
 */
using System;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the executions of batch processes.
    /// </summary>
    public class BatchProcessExecutionTable : TableBase<BatchProcessExecution, BatchProcessExecutionCollection>
    {
        public BatchProcessExecutionTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Gives the first execution whose GUID matches, or null when none does, as FirstOrDefault
        /// returns for a missing row.
        /// </summary>
        public BatchProcessExecution GetByGUID(Guid guid)
        {
            return Session.Query<BatchProcessExecution>().FirstOrDefault(b => b.GUID == guid);
        }
    }
}
