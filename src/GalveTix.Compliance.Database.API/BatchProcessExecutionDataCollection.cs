using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BatchProcessExecutionData.
    /// </summary>
    public class BatchProcessExecutionDataCollection : List<BatchProcessExecutionData>
    {
    }
}
