namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// The values of a SKU's primary definition.
    /// </summary>
    public class SoftwareSkuDetail
    {
        public string Description { get; set; }

        public string Manufacturer { get; set; }

        public string LicenseType { get; set; }

        public string LicenseCount { get; set; }

        public string MaintenanceType { get; set; }

        /// <summary>
        /// The length of the maintenance that the SKU buys, in months, as text.
        /// </summary>
        public string MaintenanceDuration { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// The licence group (purchase program) of the SKU.
        /// </summary>
        public string LicenseGroup { get; set; }

        public string Pool { get; set; }

        public string PurchaseLevel { get; set; }
    }
}
