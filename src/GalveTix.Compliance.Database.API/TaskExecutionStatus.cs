using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of one execution of a task, such as a business import run by an inventory
    /// beacon or a beacon rule's task.
    /// </summary>
    public class TaskExecutionStatus : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusID { get; set; }

        public int BeaconRuleID { get; set; }

        public string TaskName { get; set; }

        public DateTime DateStarted { get; set; }

        /// <summary>
        /// The login of the operator who started the task; null where it was scheduled.
        /// </summary>
        public string OperatorLoginNullable { get; set; }

        /// <summary>
        /// The kind of task, such as "BusinessImport".
        /// </summary>
        public string TaskType { get; set; }

        /// <summary>
        /// The inventory beacon that ran the task; null where the application server ran it.
        /// </summary>
        public int? BeaconID { get; set; }

        public Guid SessionUID { get; set; }

        public int EventTypeStatusID { get; set; }

        /// <summary>
        /// When the execution ended; null while it runs.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
    }
}
