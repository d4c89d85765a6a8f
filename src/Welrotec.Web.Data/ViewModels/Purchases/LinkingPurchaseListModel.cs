namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A purchase being processed into a licence, with the number of entitlements it is to give.
    /// </summary>
    public class LinkingPurchaseListModel
    {
        public int PurchaseOrderDetailID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public string ItemDescription { get; set; }

        public int Adjustment { get; set; }
    }
}
