using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of assets: a subtype of the assets' custom properties.
    /// </summary>
    public class AssetType : DatabaseObject, INameIDInfoI18N
    {
        [Key(true)]
        public int AssetTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// Whether assets of the type are managed: linked to the inventory of computers.
        /// </summary>
        public bool ManagedType { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return AssetTypeID; }
        }
    }
}
