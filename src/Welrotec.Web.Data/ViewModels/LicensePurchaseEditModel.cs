namespace Welrotec.Web.Data.ViewModels
{
    public class LicensePurchaseEditModel
    {
        public int? AdjustmentCountMaintenance { get; set; }

        public int? AdjustmentCountNonMaintenance { get; set; }

        public int? AdjustmentDefault { get; set; }

        public bool AllowMaintenanceGap { get; set; }

        public int? EntitlementTransactionID { get; set; }

        public int EntitlementTransactionStateID { get; set; }

        public bool IsMaintenanceOnly { get; set; }

        public int? PurchaseOrderDetailID { get; set; }

        public bool EntitlementTransactionIDSpecified { get; set; }

        /// <summary>
        /// The number of entitlements that the edit adjusts the purchase's quantity to, for the
        /// licence's maintenance or its software, or else the default adjustment; null where none is set.
        /// </summary>
        public int? GetAdjustmentCount()
        {
            return (IsMaintenanceOnly ? AdjustmentCountMaintenance : AdjustmentCountNonMaintenance) ?? AdjustmentDefault;
        }
    }
}
