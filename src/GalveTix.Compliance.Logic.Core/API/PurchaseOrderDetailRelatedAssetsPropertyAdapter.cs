using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The assets linked to a purchase order line, with the changes made to the links.
    /// </summary>
    public class PurchaseOrderDetailRelatedAssetsPropertyAdapter
    {
        public AssetInfoCollection RelatedAssets { get; set; }
    }
}
