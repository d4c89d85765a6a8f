// Stand-in for the inventory manager's SQL Server database (beside the compliance database stand-in in
// stubs/ComplianceDatabase): its session works on the same in-memory store, where the inventory
// manager's rows (such as the inventory evidence of its computers) are kept by their own classes, and its
// stored procedures are registered with XpoSession like the compliance database's (see
// ComplianceDatabase.Devices.cs).
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Persistence;

namespace GalveTix.Compliance.Database.Impl
{
    public static class InventoryDatabaseFactory
    {
        /// <summary>
        /// A session on the inventory manager's database.
        /// </summary>
        public static InventoryDatabaseSession Create()
        {
            API.ComplianceDatabase.EnsureCreated();
            return new InventoryDatabaseSession(new XpoSession());
        }
    }
}
