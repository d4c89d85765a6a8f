namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IDs of the licence types that the code treats apart.
    /// </summary>
    public static class LicenseType
    {
        public const int TVOnlyLicense = 6;

        public const int SubscriptionforLicenseOnly = 7;

        public const int OracleApplicationPackage = 8;

        /// <summary>
        /// Points licences, which count the points of the rule set that they use.
        /// </summary>
        public const int SAMPoint = 10;

        /// <summary>
        /// Points licences that are invoiced; they use the rule sets of <see cref="SAMPoint"/> licences.
        /// </summary>
        public const int SAMInvoice = 11;
    }
}
