/*
 * Lists one purchase of a licence with its active flag. It carries the two adjustment counts that
 * LicensePurchaseEditModel.GetAdjustmentCount chooses between by IsMaintenanceOnly.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicensePurchaseListModel
    {
        public int? AdjustmentCountMaintenance { get; set; }

        public int? AdjustmentCountNonMaintenance { get; set; }

        public bool IsActive { get; set; }

        public bool IsMaintenanceOnly { get; set; }

        public int PurchaseOrderDetailID { get; set; }
    }
}
