using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a custom property of an asset.
    /// </summary>
    public class AssetPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int AssetPropertyValueID { get; set; }

        public int AssetID { get; set; }

        public int AssetTypePropertyID { get; set; }

        public string PropertyValue { get; set; }
    }
}
