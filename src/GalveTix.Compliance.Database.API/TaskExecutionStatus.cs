using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of one execution of a task, such as a business import run by an inventory beacon.
    /// </summary>
    public class TaskExecutionStatus : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusID { get; set; }

        public string TaskName { get; set; }

        public DateTime DateStarted { get; set; }

        /// <summary>
        /// The login of the operator who started the task; null where it was scheduled.
        /// </summary>
        public string OperatorLoginNullable { get; set; }
    }
}
