namespace Welrotec.Web.Data.ViewModels
{
    public class LicensePurchaseListModel
    {
        public string AdjustmentCountMaintenance { get; set; }

        public string AdjustmentCountNonMaintenance { get; set; }

        public bool IsActive { get; set; }

        public bool IsMaintenanceOnly { get; set; }

        public int? PurchaseOrderDetailID { get; set; }
    }
}
