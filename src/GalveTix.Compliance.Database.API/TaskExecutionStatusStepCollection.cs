using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of TaskExecutionStatusStep.
    /// </summary>
    public class TaskExecutionStatusStepCollection : List<TaskExecutionStatusStep>
    {
    }
}
