namespace Welrotec.Web.Data.ViewModels
{
    public class LicensePurchaseEditModel
    {
        public string AdjustmentCountMaintenance { get; set; }

        public string AdjustmentCountNonMaintenance { get; set; }

        public int? AdjustmentDefault { get; set; }

        public bool AllowMaintenanceGap { get; set; }

        public int? EntitlementTransactionID { get; set; }

        public int EntitlementTransactionStateID { get; set; }

        public bool IsMaintenanceOnly { get; set; }

        public int? PurchaseOrderDetailID { get; set; }
    }
}
