// Stand-in for the product's batch processing database (part of the database stand-in in
// stubs/ComplianceDatabase): creates the batch processing database layers over the in-memory store.
using Welrotec.BatchProcessing.Database.API;

namespace Welrotec.BatchProcessing.Database
{
    public static class BatchProcessingDatabaseLayerFactory
    {
        public static IBatchProcessingDatabaseLayer Create()
        {
            return new BatchProcessingDatabaseLayer();
        }
    }
}
