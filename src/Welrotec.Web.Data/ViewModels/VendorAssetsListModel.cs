namespace Welrotec.Web.Data.ViewModels
{
    public class VendorAssetsListModel
    {
        public int VendorID { get; set; }
    }
}
