/*
 * Gives fixed English captions for the fields of a SKU's details. Each property returns a string
 * literal, so the captions stay the same whatever the operator's language.
 */
namespace GalveTix.Compliance.Database.API.Properties
{
    /// <summary>
    /// The names of the properties of a SKU's definition, as the SKU details show them.
    /// </summary>
    public static class PartialsResource
    {
        /// <summary>
        /// Each caption is a static getter, so callers read it like a property and every call
        /// yields the same text.
        /// </summary>
        public static string SoftwareSkuDetail_SKU { get { return "SKU"; } }

        public static string SoftwareSkuDetail_Description { get { return "Description"; } }

        public static string SoftwareSkuDetail_Manufacturer { get { return "Manufacturer"; } }

        public static string SoftwareSkuDetail_LicenseType { get { return "License type"; } }

        public static string SoftwareSkuDetail_LicenseCount { get { return "License count"; } }

        /// <summary>
        /// The caption of the maintenance type; MaintenanceType lists the values it can take.
        /// </summary>
        public static string SoftwareSkuDetail_MaintenanceType { get { return "Maintenance type"; } }

        public static string SoftwareSkuDetail_LanguageCode { get { return "Language"; } }

        public static string SoftwareSkuDetail_LicenseGroup { get { return "License group"; } }

        public static string SoftwareSkuDetail_Pool { get { return "Pool"; } }

        public static string SoftwareSkuDetail_PurchaseLevel { get { return "Purchase level"; } }
    }
}
