using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the task execution statuses.
    /// </summary>
    public class TaskExecutionStatusTable : TableBase<TaskExecutionStatus, TaskExecutionStatusCollection>
    {
        public TaskExecutionStatusTable(XpoSession session)
            : base(session)
        {
        }

        public TaskExecutionStatus GetByID(int id)
        {
            return Session.GetObjectByKey<TaskExecutionStatus>(id);
        }
    }
}
