using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset that a purchase order line is linked to, with the change made to the link.
    /// </summary>
    public class AssetInfo : DatabaseObject
    {
        public int AssetID { get; set; }
    }
}
