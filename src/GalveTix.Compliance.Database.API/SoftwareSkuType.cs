namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IDs of the kinds of software SKUs.
    /// </summary>
    public static class SoftwareSkuType
    {
        public const int Install = 1;
        public const int Upgrade = 2;
        public const int Media = 3;
        public const int MaintenanceOrServiceAgreement = 4;
        public const int Subscription = 5;
        public const int Tier = 6;
    }
}
