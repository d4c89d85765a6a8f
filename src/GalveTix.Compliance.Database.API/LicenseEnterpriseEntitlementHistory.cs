namespace GalveTix.Compliance.Database.API
{
    public class LicenseEnterpriseEntitlementHistory
    {
    }
}
