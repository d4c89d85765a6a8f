namespace Welrotec.Web.Data.ViewModels
{
    public class VendorPurchaseListModel
    {
        public int VendorID { get; set; }
    }
}
