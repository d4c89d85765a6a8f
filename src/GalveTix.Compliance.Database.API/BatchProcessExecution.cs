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

        /// <summary>
        /// The login of the operator who requested the execution.
        /// </summary>
        public string OperatorLogin { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Whether the execution is still running (<see cref="EndDate"/> is null).
        /// </summary>
        public bool IsFinishTimeNull { get { return !EndDate.HasValue; } }

        /// <summary>
        /// When the execution completed (<see cref="EndDate"/>).
        /// </summary>
        public DateTime FinishTime { get { return EndDate.GetValueOrDefault(); } }

        /// <summary>
        /// What the process wrote, such as its errors.
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        /// The process's exit code: 0 where it succeeded.
        /// </summary>
        public int ReturnCode { get; set; }
    }
}
