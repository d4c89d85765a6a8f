using System;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An execution of a batch process.
    /// </summary>
    public class BatchProcessExecution
    {
        public int BatchProcessExecutionID { get; set; }

        public int BatchProcessTypeID { get; set; }

        /// <summary>
        /// When the execution completed; null while it runs.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
