/*
 * Links a vendor, by ID, to one asset and its short description.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class VendorAssetsListModel
    {
        public int VendorID { get; set; }

        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
