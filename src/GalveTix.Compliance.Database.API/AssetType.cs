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

        int INameIDInfoI18N.ID
        {
            get { return AssetTypeID; }
        }
    }
}
