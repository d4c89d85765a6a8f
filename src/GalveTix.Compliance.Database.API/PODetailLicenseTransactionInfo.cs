using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A licence that a purchase order line is linked to, with the entitlements it gives it, as a save of the line writes it.
    /// </summary>
    public class PODetailLicenseTransactionInfo : DatabaseObject
    {
        public int EntitlementTransactionID { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int EntitlementCount { get; set; }

        public int EntitlementTransactionStateID { get; set; }

        public int? EntitlementDefaultNullable { get; set; }
    }
}
