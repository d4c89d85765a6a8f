/*
 * Holds one step of a task execution's status as a flat row: the step, the task's optional type
 * and beacon, its tree level and operator.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class TaskExecutionStatusModel
    {
        public int TaskExecutionStatusID { get; set; }

        public int TaskExecutionStatusStepID { get; set; }

        public int? TaskTypeId { get; set; }

        public string TaskName { get; set; }

        public Guid? BeaconUID { get; set; }

        public int TreeLevel { get; set; }

        public string Operator { get; set; }
    }
}
