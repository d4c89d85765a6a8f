using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an asset to a purchase order line.
    /// </summary>
    public class AssetPurchaseOrderDetail : DatabaseObject
    {
        [Key(true)]
        public int AssetPurchaseOrderDetailID { get; set; }

        public int AssetID { get; set; }

        public int PurchaseOrderDetailID { get; set; }
    }
}
