using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the steps of the task executions.
    /// </summary>
    public class TaskExecutionStatusStepTable : TableBase<TaskExecutionStatusStep, TaskExecutionStatusStepCollection>
    {
        public TaskExecutionStatusStepTable(XpoSession session)
            : base(session)
        {
        }
    }
}
