using System;

namespace Welrotec.BatchProcessing.Database.API
{
    /// <summary>
    /// The batch processing database: the queue of the batch processes that the web application requests.
    /// </summary>
    public interface IBatchProcessingDatabaseLayer : IDisposable
    {
    }
}
