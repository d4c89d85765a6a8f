using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of TaskExecutionStatus.
    /// </summary>
    public class TaskExecutionStatusCollection : List<TaskExecutionStatus>
    {
    }
}
