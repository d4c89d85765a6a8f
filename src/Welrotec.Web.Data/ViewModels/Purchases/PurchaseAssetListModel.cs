using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// An asset linked to a purchase.
    /// </summary>
    public class PurchaseAssetListModel
    {
        [Key]
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
