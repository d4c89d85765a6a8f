// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): creates the database layers, which work on the in-memory store that the
// XPO replacement's Session keeps.
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.API;

namespace GalveTix.Compliance.Database.Impl
{
    public static class ComplianceDatabaseLayerFactory
    {
        /// <summary>
        /// A database layer for the signed-in operator's tenant.
        /// </summary>
        public static IComplianceDatabaseLayer Create()
        {
            return new ComplianceDatabaseLayer();
        }

        /// <summary>
        /// A database layer for the beacons' side, created without authentication state.
        /// </summary>
        public static IComplianceDatabaseLayer CreateBeacon()
        {
            return new ComplianceDatabaseLayer();
        }
    }
}
