namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A purchase order line related to a contract, as the contract's list of purchases shows it.
    /// </summary>
    public class ContractPurchaseListModel
    {
        /// <summary>
        /// Identifies the purchase order line, not the order; PurchaseOrderNo names the order.
        /// </summary>
        public int PurchaseOrderDetailID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public string ItemDescription { get; set; }
    }
}
