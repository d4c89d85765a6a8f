/*
 * Stores one kind of asset warranty under a key that XPO does not generate, so the ID must be set
 * before saving, and exposes that key as ID through INameIDInfoI18N.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A kind of warranty of an asset.
    /// </summary>
    public class AssetWarrantyType : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int AssetWarrantyTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Implemented explicitly, so ID is reachable only through an INameIDInfoI18N reference and
        /// returns AssetWarrantyTypeID unchanged.
        /// </summary>
        int INameIDInfoI18N.ID
        {
            get { return AssetWarrantyTypeID; }
        }
    }
}
