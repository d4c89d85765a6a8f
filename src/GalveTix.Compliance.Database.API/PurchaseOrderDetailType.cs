using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of a purchase order line; the constants are the IDs of the seeded types.
    /// </summary>
    public class PurchaseOrderDetailType : DatabaseObject
    {
        public const int MaintenanceStandalone = 1;
        public const int Maintenance = MaintenanceStandalone;
        public const int PermanentLicense = 2;
        public const int Software = PermanentLicense;
        public const int Installation = PermanentLicense;
        public const int Upgrade = 3;
        public const int Media = 4;
        public const int CloudService = 5;
        public const int SAMServicePurchase = 6;
        public const int SAMInvoicePurchase = 7;
        public const int Baseline = 10;
        public const int Subscription = 11;

        [Key]
        public int PurchaseOrderDetailTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
