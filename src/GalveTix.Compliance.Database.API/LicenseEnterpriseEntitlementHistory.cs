namespace GalveTix.Compliance.Database.API
{
    public class LicenseEnterpriseEntitlementHistory
    {
        public string GroupExID { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
