namespace Welrotec.Web.Data.ViewModels
{
    public class ContractPurchaseListModel
    {
        public int PurchaseOrderDetailID { get; set; }
    }
}
