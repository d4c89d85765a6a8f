using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A hardware asset.
    /// </summary>
    public class Asset : DatabaseObject
    {
        [Key(true)]
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }

        public int? VendorID { get; set; }

        /// <summary>
        /// The asset's status (such as discarded), where it has one.
        /// </summary>
        public int? AssetStatusID { get; set; }

        /// <summary>
        /// The asset's type, where it has one.
        /// </summary>
        public int? AssetTypeID { get; set; }

        /// <summary>
        /// The purchase order line that bought the asset.
        /// </summary>
        public int? PurchaseOrderDetailID { get; set; }
    }
}
