// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of licences.
namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterLicenses()
        {
            RegisterLicenseLists();
            RegisterLicenseConsumption();
            RegisterLicenseKeys();
            RegisterLicenseUpdates();
            RegisterLicenseRelations();
        }
    }
}
