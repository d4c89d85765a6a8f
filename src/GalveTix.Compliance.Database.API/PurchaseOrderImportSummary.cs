

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// What a purchase order import changed, and the alerts that it raised, as dbo.GetPurchaseOrderImportSummary counts them.
    /// </summary>
    public class PurchaseOrderImportSummary
    {
        public int PurchaseOrderDetailCount { get; set; }

        public int PurchaseOrderDetailAlertCount { get; set; }

        public int SoftwareLicenseCount { get; set; }

        public int SoftwareLicenseAlertCount { get; set; }

        public int SoftwareTitleCount { get; set; }

        public int SoftwareTitleAlertCount { get; set; }
    }
}
