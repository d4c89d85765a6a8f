using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of assets: a subtype of the assets' custom properties.
    /// </summary>
    public class AssetType : DatabaseObject, INameIDInfoI18N
    {
        public AssetType()
        {
        }

        public AssetType(int assetTypeID)
        {
            AssetTypeID = assetTypeID;
        }

        [Key(true)]
        public int AssetTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Whether assets of the type are managed: inventoried computers that are linked to their inventory.
        /// </summary>
        public bool ManagedType { get; set; }

        /// <summary>
        /// The type's bit, where managed types are combined into one value.
        /// </summary>
        public int BitwiseValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return AssetTypeID; }
        }
    }
}
