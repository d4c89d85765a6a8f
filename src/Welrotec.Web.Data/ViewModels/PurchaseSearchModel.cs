namespace Welrotec.Web.Data.ViewModels
{
    public class PurchaseSearchModel
    {
        public int PurchaseOrderDetailID { get; set; }

        public string ItemDescription { get; set; }
    }
}
