namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A change recorded in the history of a purchase order line.
    /// </summary>
    public class PurchaseHistoryListModel : ComplianceHistoryI18N
    {
        public int PurchaseOrderDetailID { get; set; }
    }
}
