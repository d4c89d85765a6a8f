// Stand-in for the product's batch processing database (part of the database stand-in in
// stubs/ComplianceDatabase): the batch processing database layer over the in-memory store.
using GalveTix.Database.Xpo;
using Welrotec.BatchProcessing.Database.API;

namespace Welrotec.BatchProcessing.Database
{
    public class BatchProcessingDatabaseLayer : IBatchProcessingDatabaseLayer
    {
        private readonly XpoSession m_Session = new XpoSession();

        public void Dispose()
        {
            m_Session.Dispose();
        }
    }
}
