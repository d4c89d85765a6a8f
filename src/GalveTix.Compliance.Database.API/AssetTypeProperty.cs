/*
 * A custom asset property that is also exposed through ICustomProperty. The interface's ID, Name
 * and ObjectTypeID map onto the property's own ID, name and asset type.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for assets of one type.
    /// </summary>
    public class AssetTypeProperty : DatabaseObject, ICustomProperty
    {
        [Key(true)]
        public int AssetTypePropertyID { get; set; }

        public int AssetTypeID { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// These explicit interface members are seen only through an ICustomProperty reference. ID
        /// is read-only, while Name and ObjectTypeID write through to PropertyName and AssetTypeID.
        /// </summary>
        int ICustomProperty.ID
        {
            get { return AssetTypePropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        int ICustomProperty.ObjectTypeID
        {
            get { return AssetTypeID; }
            set { AssetTypeID = value; }
        }
    }
}
