namespace Welrotec.Web.Data.ViewModels
{
    public class VendorContractsListModel
    {
        public int VendorID { get; set; }
    }
}
