using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BatchProcessExecution.
    /// </summary>
    public class BatchProcessExecutionCollection : List<BatchProcessExecution>
    {
    }
}
