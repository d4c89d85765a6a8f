namespace GalveTix.Compliance.Database.API
{
    public class LicenseEnterpriseEntitlementHistory
    {
        public int GroupExID { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
